/*
 * Editor context-menu test component that builds BSON requests for claiming and checking the daily
 * login reward, each named by its "Action" field.
 */
using CyroNix.Networking;
using MongoDB.Bson;
using UnityEngine;

public class TestDailyLogin : MonoBehaviour
{

  [ContextMenu("Daily Login")]
  void DailyLogin()
  {
    BsonDocument request = new BsonDocument();
    request["Action"] = "ClaimDaily";
  }

  void DailyLoginCallback(BsonDocument data)
  {

  }

  [ContextMenu("Check Daily")]
  void CheckDaily()
  {
    BsonDocument request = new BsonDocument();
    request["Action"] = "CheckDaily";
  }

  void CheckDailyCallback(BsonDocument data)
  {

  }
}
