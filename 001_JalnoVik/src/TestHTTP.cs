/*
 * On every scene start, sends a login request with fixed test values to the server's account login
 * endpoint.
 */
using CyroNix.Networking;
using CyroNix.Utility;
using Assets.Script.JalnoVik;
using MongoDB.Bson;
using System;
using UnityEngine;

public class TestHTTP : MonoBehaviour
{
  // Use this for initialization
  void Start()
  {
    DoLogin("asdasd", "DalvevanID", "asdasdasd");
  }

  private void DoLogin(string loginID, string method, string sessionID)
  {
    BsonDocument request = new BsonDocument();
    request["Action"] = "Login";
    request["LoginID"] = loginID;
    request["LoginMethod"] = method;
    request["SessionID"] = sessionID;
    // The login ID, method and session ID travel as BSON fields, and the third argument is null.
    HttpNetwork.Post(ServerUrls.GetUrl("/api/account/login"), request, null);
  }
}
