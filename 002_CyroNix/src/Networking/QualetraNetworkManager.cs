/*
 * Sends BSON documents to a server over a TCP socket and matches each reply to its request through
 * an increasing UniqueID. InitializeNetworkManager must run first as a coroutine: it creates a
 * TCPConnection, waits for its connect result and starts NetworkUpdate. Socket callbacks run on
 * other threads and reach this class only through NetworkCallback, which sets flags and queues
 * received strings in networkDataList under a lock. NetworkUpdate drains that queue on the
 * coroutine, one string per 0.1-second tick, and resends requests with no reply. Replies tagged -1
 * are messages the server starts and go to NetworkDataHandler.
 */
using MongoDB.Bson;
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using CyroNix.Utility;
using UnityEngine;

namespace CyroNix.Networking
{
	public class QualetraNetworkManager : Manager<QualetraNetworkManager> 
	{
		private TCPConnection tcpConnection;
		public bool isConnected;
		/// <summary>
		/// Next request ID; starts at 0 and is incremented after each send.
		/// </summary>
		int currNetworkDataID;
		private NetworkDataHandler networkDataHandler = new NetworkDataHandler();
		/// <summary>
		/// Filled from socket threads and drained by the coroutine, so every access is locked.
		/// </summary>
		private List<string> networkDataList = new List<string>();

		public static QualetraNetworkManager Instance
		{
			get
			{
				if(instance == null)
					instance = new QualetraNetworkManager();

				return instance;
			}
		}
		public static Socket getSocket()
		{
			// Needs InitializeNetworkManager to have created tcpConnection first.
			return Manager<QualetraNetworkManager>.instance.tcpConnection.socket;
		}
		//CALLBACK BASED
		///<summary>
		///Try to establish connection
		///</summary>
		public IEnumerator InitializeNetworkManager()
		{
			// Clears state from an earlier run so the method can be called again.
			isError = false;
			networkMessageList.Clear();
			networkMessageList = new List<NetworkMessage>();
			// Offline or server-less setups count as initialized with no socket, and no update
			// loop starts.
			if(ApplicationData.ApplicationConfigurationObject.applicationConfiguration.isOffline || !ApplicationData.ApplicationConfigurationObject.networkConfiguration.useServer)
			{
				initialized = true;
				yield break;
			}
			tcpConnection = new TCPConnection();
			tcpConnection.InitializeSocket(NetworkCallback);
			// Polls every half second until ConnectCallback reports success or any step reports
			// NetworkError.
			while(!isConnected && !isError)
			{
				yield return new WaitForSeconds(0.5f);
			}
			// On failure, initialized stays unset and errorCode holds NoSocketConnection.
			if(isError)
			{

				yield break;
			}
			initialized = true;
			isNetworkUpdate = true;
			CoroutineHelper.StartQualetraCoroutine(NetworkUpdate());
			yield return null;
		}
		/// <summary>
		/// Runs on socket threads, so it only sets flags or queues data under the lock; dispatch
		/// happens later in NetworkUpdate.
		/// </summary>
		private void NetworkCallback(string networkEvent,string networkData)
		{
			switch(networkEvent)
			{
				case "ConnectSuccess":
				isConnected = true;
				break;
				case "NetworkData":
				Debug.Log("Data Received : " + networkData);
				lock(networkDataList)
					networkDataList.Add(networkData);
				break;
				case "NetworkError":
				isError = true;
				errorCode = ApplicationErrorCode.NoSocketConnection;
				break;
				case "NetworkDisconnected":
				isConnected = false;
				
				break;
			}
		}
		public bool isNetworkUpdate = true;
		float timeOutLimit = 10;
		int retriesLimit = 3;
		class NetworkMessage
		{
			public BsonDocument messageData;
			public int retriesCount = 0;
			public float sentTime = 0;
			public void ResendData()
			{
				sentTime = Time.time;
				retriesCount++;
			}
			public void RevertData()
			{
				sentTime = Time.time;
				retriesCount = 0;
			}
		}
		private List<NetworkMessage> networkMessageList = new List<NetworkMessage>();
		private Dictionary<int,Action<BsonDocument>> callbackDictionary = new Dictionary<int, Action<BsonDocument>>();
		/// <summary>
		/// With timeOutLimit 10 and retriesLimit 3, a request sent at t=0 with no reply is resent
		/// after 10, 20 and 30 seconds. At the next timeout retriesCount is 3, so the socket is
		/// disconnected. isConnected is then false, so the following tick stops the loop and
		/// notifies networkDataHandler.
		/// </summary>
		private IEnumerator NetworkUpdate()
		{
			while(isNetworkUpdate)
			{
				if(isConnected)
				{
					// Only one queued string is handled per tick; the rest wait for later ticks.
					lock(networkDataList)
					if(networkDataList.Count > 0)
					{
						ExecuteClientData(networkDataList[0]);
						networkDataList.RemoveAt(0);
					}
					foreach(var message in networkMessageList)
					{
						if(Time.time - message.sentTime > timeOutLimit)
						{
							if(message.retriesCount < retriesLimit)
							{

								message.ResendData();
								tcpConnection.SendData(message.messageData.ToString());
							}
							else
							{

								isConnected = false;
								message.RevertData();
								tcpConnection.DisconnectSocket();
							}
						}
					}
				}
				else
				{
					isNetworkUpdate = false;
					networkDataHandler.Disconnect();
				}
				yield return new WaitForSeconds(0.1f);
			}
		}
		/// <summary>
		/// Only restarts the update loop; if isConnected is false the loop stops on its first tick.
		/// </summary>
		public void TestReconnect()
		{
			isNetworkUpdate = true;
			CoroutineHelper.StartQualetraCoroutine(NetworkUpdate());
		}
		public void DisconnectTest()
		{
			// Handles at most one queued string, then disconnects once per pending request and
			// stops the update loop.
			lock(networkDataList)
			if(networkDataList.Count > 0)
			{
				ExecuteClientData(networkDataList[0]);
				networkDataList.RemoveAt(0);
			}
			foreach(var message in networkMessageList)
			{
					isConnected = false;
					message.RevertData();
					tcpConnection.DisconnectSocket();
			}
			isNetworkUpdate = false;
			networkDataHandler.Disconnect();
		}
		private void ExecuteClientData(string dataString)
		{
			BsonDocument data = MongoDB.Bson.Serialization.BsonSerializer.Deserialize<BsonDocument>(dataString);
			if(data["UniqueID"].AsInt32 != -1)
			{
				// Walks backwards so RemoveAt does not shift entries not yet checked.
				for(int i = networkMessageList.Count -1; i >= 0;i--)
				{
					if(networkMessageList[i].messageData["UniqueID"]==data["UniqueID"])
					{
						networkMessageList.RemoveAt(i);
					}
				}
				if (callbackDictionary.ContainsKey(data["UniqueID"].AsInt32) && callbackDictionary[data["UniqueID"].AsInt32]!=null)
				{
					// The callback gets only the "Data" subdocument and is removed after one use.
					callbackDictionary[data["UniqueID"].AsInt32](data["Data"].AsBsonDocument);
					callbackDictionary.Remove(data["UniqueID"].AsInt32);
				}
			}
			else{
				Debug.Log("unique id = -1");
				networkDataHandler.ProcessData(data);
			}
		}
		//Generic send callback
		public static void SendData(BsonDocument data, Action<BsonDocument> callback)
		{
			instance.DoSendData(data,callback);
		}
		private void DoSendData(BsonDocument data, Action<BsonDocument> callback)
		{
			// The outgoing document becomes {UniqueID: id, Data: data}; the server is expected to
			// echo that ID in its reply.
			BsonDocument data1 = new BsonDocument();
			data1["UniqueID"] = currNetworkDataID;
			data1["Data"] = data;
			callbackDictionary.Add(currNetworkDataID, callback);
			currNetworkDataID++;
			NetworkMessage message = new NetworkMessage();
			message.messageData = data1;
			message.retriesCount = 0;
			message.sentTime = Time.time;
			networkMessageList.Add(message);
			// The message stays in networkMessageList until a reply with the same ID arrives, so
			// NetworkUpdate can resend it.
			tcpConnection.SendData(message.messageData.ToString());
		}
	}


	public class TCPConnection
	{
		public Socket socket;
		private const int bufferSize = 1024;
		private byte[] buffer = new byte[bufferSize];
		private IPEndPoint ipEndPoint;
		private QualetraNetworkManager networkManager;
		private Action<string,string> networkCallback;
		/// <summary>
		/// Holds text after the last '~' until the rest of that message arrives.
		/// </summary>
		private string leftoverMessage = string.Empty;
		public bool IsConnected
		{
			get
			{
				if(socket != null)
					return socket.Connected;
				return false;
			}
		}

		int currRetriesNumber;
		private int retriesLimit = 3;
		public void InitializeSocket(Action<string,string> callback)
		{
			networkCallback = callback;
			try
			{
				string serverAddress = ApplicationData.ApplicationConfigurationObject.networkConfiguration.serverIPAddress;
				int serverPort = ApplicationData.ApplicationConfigurationObject.networkConfiguration.serverPort;

				IPAddress serverIPAddress = IPAddress.Parse(serverAddress);
				ipEndPoint = new IPEndPoint(serverIPAddress,serverPort);
				socket = new Socket(ipEndPoint.AddressFamily,SocketType.Stream,ProtocolType.Tcp);
				ConnectSocket();
			}
			catch(Exception e)
			{
				networkCallback("NetworkError",e.ToString());
			}
		}
		public void ConnectSocket()
		{
			socket.BeginConnect(ipEndPoint,new AsyncCallback(ConnectCallback),socket);
		}
		public void DisconnectSocket()
		{
			// Passing true lets the socket be reused after the disconnect.
			socket.BeginDisconnect(true,new AsyncCallback(DisconnectCallback),socket);
		}
		private void ConnectCallback(IAsyncResult connectResult)
		{
			try
			{
				socket.EndConnect(connectResult);
				// The first receive is posted before success is reported, so no data arriving
				// right after connect is missed.
				socket.BeginReceive(buffer,0,bufferSize,0,new AsyncCallback(ReceiveData),socket);
				networkCallback("ConnectSuccess","");
			}
			
			catch(Exception e)
			{
				networkCallback("NetworkError",e.ToString());
			}
		}
		private void DisconnectCallback(IAsyncResult disconnectResult)
		{
			try
			{
				Debug.Log("Finish Disconnect");
				socket.EndDisconnect(disconnectResult);
				networkCallback("NetworkDisconnected","");
			}
			
			catch(Exception e)
			{
				networkCallback("NetworkError",e.ToString());
			}
		}
		private void ReceiveData(IAsyncResult dataResult)
		{
			try
			{
				Socket receiveSocket = (Socket)dataResult.AsyncState;
				int receivedCount = receiveSocket.EndReceive(dataResult);
				// A zero-byte read means the peer closed the connection, so no new receive is
				// posted.
				if(receivedCount > 0)
				{
					string data = leftoverMessage + System.Text.Encoding.ASCII.GetString(buffer,0,receivedCount);
					if(data.Contains("~"))
					{
						// Example: leftover "ab" plus chunk "c~de~f" gives "abc~de~f", which
						// splits into ["abc","de","f"]. "abc" and "de" are dispatched and "f" is
						// kept. A chunk ending in '~' leaves an empty leftover.
						string[] dataList = data.Split('~');
						for(int i = 0 ; i < dataList.Length-1;i++)
						{
							networkCallback("NetworkData",dataList[i].ToString());
						}
						leftoverMessage = dataList[dataList.Length-1];
						
					}
					else
					{
						leftoverMessage = data;
					}
					receiveSocket.BeginReceive(buffer,0,bufferSize,0,new AsyncCallback(ReceiveData),receiveSocket);
				}
				else
				{
					networkCallback("NetworkDisconnected","");
				}
			}
			catch(Exception e)
			{
				networkCallback("NetworkError",e.ToString());
			}
		}
		
		public void SendData(string data)
		{
			// Nothing is sent while the socket is not connected; the request still waits in the
			// resend list.
			if(socket.Connected)
			{
				data+= '~';
				// ASCII encoding turns any non-ASCII character into '?', on this side and when
				// received.
				byte[] sendData  = System.Text.Encoding.ASCII.GetBytes(data.ToString());
				Debug.Log(data);

				socket.Send(sendData);
			}
		}
	}
}
