/*
 * Context-menu test component that builds BSON requests for refilling energy and for buying
 * in-game money.
 */
using CyroNix.Networking;
using CyroNix.Utility;
using MongoDB.Bson;
using System;
using UnityEngine;

public class TestRecharge : MonoBehaviour
{
  public string moneyID;
  [ContextMenu("Recharge Energy")]
  void RechargeEnergy()
  {
    BsonDocument request = new BsonDocument();
    request["Action"] = "RefillEnergy";
  }

  void RechargeEnergyCallback(BsonDocument data)
  {

  }

  [ContextMenu("Recharge Money")]
  void RechargeMoney()
  {
    BsonDocument request = new BsonDocument();
    request["Action"] = "PurchaseMoney";
    // The store entry comes from the inspector's moneyID field.
    request["StoreID"] = moneyID;
  }

  void RechargeMoneyCallback(BsonDocument data)
  {

  }
}
