/*
 * Context-menu test component that builds BSON requests for checking mail and for claiming one
 * mail item.
 */
using CyroNix.IAP;
using CyroNix.Networking;
using CyroNix.Utility;
using MongoDB.Bson;
using System;
using UnityEngine;


public class TestMail : MonoBehaviour
{
  public string mailID;

  [ContextMenu("CheckMail")]
  void CheckMail()
  {
    // Logs both parts of the STO10001 product's custom description before the request is built.
    Debug.Log(IAPProduct.STO10001.GetCustomDescription().Value1);
    Debug.Log(IAPProduct.STO10001.GetCustomDescription().Value2);
    BsonDocument request = new BsonDocument();
    request["Action"] = "CheckMail";
  }

  void CheckMailCallback(BsonDocument data)
  {
  }

  [ContextMenu("ClaimMail")]
  void ClaimMail()
  {
    BsonDocument request = new BsonDocument();
    request["Action"] = "ClaimMail";
    // Takes the ID from the inspector field; it is not checked for being empty.
    request["MailID"] = mailID;
  }

  void ClaimMailCallback(BsonDocument data)
  {

  }
}
