/*
 * Context-menu test component that builds BSON requests to promote a unit, retire a unit or use an
 * item, each request tied to a fixed unit ID.
 */
using CyroNix.Networking;
using MongoDB.Bson;
using System;
using UnityEngine;

public class TestUnit : MonoBehaviour
{

  [ContextMenu("Promote Unit")]
  void PromoteUnit()
  {
    BsonDocument request = new BsonDocument();
    request["Action"] = "PromoteUnit";
    request["UnitID"] = "ARCibDxeC";
  }

  void PromoteUnitCallback(BsonDocument data)
  {

  }

  [ContextMenu("Retire Unit")]
  void RetireUnit()
  {
    BsonDocument request = new BsonDocument();
    request["Action"] = "RetireUnit";
    request["UnitID"] = "ARCibDxeC";
  }

  void RetireUnitCallback(BsonDocument data)
  {

  }

  [ContextMenu("Use Item")]
  void UseItem()
  {
    BsonDocument request = new BsonDocument();
    request["Action"] = "UseItem";
    // The item's target is a different unit ID from the one that promote and retire use.
    request["Target"] = "ARC0vodOs";
    request["ItemID"] = "ITE0001";
  }
}
