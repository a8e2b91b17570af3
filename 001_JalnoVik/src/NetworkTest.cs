/*
 * When Space is pressed, gets the socket from QualetraNetworkManager, logs whether it is
 * connected, and builds a test BSON document.
 */
using UnityEngine;

using CyroNix.Networking;
using MongoDB.Bson;
using System.Net.Sockets;

public class NetworkTest : MonoBehaviour
{
    Socket sock;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            sock = QualetraNetworkManager.getSocket();
            Debug.Log("Connected " + sock.Connected);

            BsonDocument bsonDocument = new BsonDocument();
            bsonDocument["Action"] = "Test";
            bsonDocument["Data"] = "Test";
        }
    }
}
