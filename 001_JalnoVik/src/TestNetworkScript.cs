/*
 * Test component whose Start initializes the application manager and, when the manager calls back,
 * builds a fixed login request. The other methods build "Action"-tagged BSON requests for gacha,
 * unit training and energy refills.
 */
using CyroNix;
using CyroNix.Networking;
using JalnoVik.Data;
using MongoDB.Bson;
using System;
using UnityEngine;

public class TestNetworkScript : MonoBehaviour
{
  private void Start()
  {
    ApplicationManager.Instance.Initialize(appCallback);
  }

  void appCallback(ApplicationErrorCode errorCode)
  {
    Debug.Log("App Callback " + errorCode);
    // Runs whatever error code is reported, after logging it.
    LoginSocket();
  }

  void LoginSocket()
  {
    BsonDocument request = new BsonDocument();
    request["Action"] = "Login";
    request["LoginID"] = "testplayer";
    request["LoginMethod"] = "DalvevanID";
  }

  void loginCallback(BsonDocument data)
  {
    // Hands the whole login reply to the player data setup.
    PlayerData.SetupPlayerData(data);
  }

  void GachaRequest()
  {
    BsonDocument request = new BsonDocument();
    request["Action"] = "Gacha";
    request["LootBoxID"] = "LOT001";
  }

  void gachaCallback(BsonDocument data)
  {
    Debug.Log(data.ToString());
  }

  void TrainUnitRequest()
  {
    BsonDocument request = new BsonDocument();
    request["Action"] = "TrainUnit";
    request["UnitID"] = "FOTIhjFDx";
    request["TrainingID"] = "TRA021";
    request["TrainResult"] = 1;
  }

  void TrainUnitCallback(BsonDocument data)
  {
  }


  void RefillEnergyRequest()
  {
    BsonDocument request = new BsonDocument();
    request["Action"] = "RefillEnergy";
  }

  void RefillEnergyCallback(BsonDocument data)
  {
  }


  void RefillUnitEnergyRequest()
  {
    BsonDocument request = new BsonDocument();
    request["Action"] = "RefillUnitEnergy";
    request["UnitID"] = "FOTIhjFDx";
  }

  void RefillUnitEnergyCallback(BsonDocument data)
  {
  }

  private void Update()
  {
    // Space is the only key wired here, and it builds the account-wide energy refill request.
    if (Input.GetKeyDown(KeyCode.Space))
    {
      RefillEnergyRequest();
    }
  }
}
