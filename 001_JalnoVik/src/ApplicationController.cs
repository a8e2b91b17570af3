/*
 * Runs the start-up chain for a scene. The chain sets up static data, initializes the application
 * manager, loads static data and logs in, then sets up the menu and any sport controllers assigned
 * in the Inspector. Each step is an asynchronous call whose callback starts the next, in this
 * order: Initialize, LoadData, Login, server login, LoginCallback. A failed step only logs, so the
 * chain stops there and the loading panel stays up. Online login goes through LoginManager first
 * and forwards its ID and session to the account API; offline mode posts a fixed test account
 * straight to that API. Saved audio volumes are restored on every Start.
 */
using CyroNix;
using JalnoVik;
using JalnoVik.Character;
using JalnoVik.Competition.Archery;
using JalnoVik.Competition.Badminton;
using JalnoVik.Competition.PencakSilat;
using JalnoVik.Competition.PoleVault;
using JalnoVik.Competition.Rowing;
using JalnoVik.Competition.Soccer;
using JalnoVik.Competition.SynchronizedSwimming;
using JalnoVik.Competition.Trampoline;
using JalnoVik.Game;
using JalnoVik.Training.Archery;
using JalnoVik.Training.Badminton;
using JalnoVik.Training.PencakSilat;
using JalnoVik.Training.PoleVault;
using JalnoVik.Training.Rowing;
using JalnoVik.Training.Soccer;
using JalnoVik.Training.SynchronizeSwimming;
using JalnoVik.Training.Trampoline;
using JalnoVik.UI.MainMenu;
using UnityEngine;
using CyroNix.Networking;
using JalnoVik.Data;
using MongoDB.Bson;
using CyroNix.UI;
using CyroNix.Login;
using CyroNix.Utility;
using Assets.Script.JalnoVik;
using Game = JalnoVik.Game;

public class ApplicationController : MonoBehaviour
{
	/// <summary>
	/// When true, Login skips LoginManager and posts a fixed test account with an empty session ID.
	/// </summary>
	public bool isOffline;
	/// <summary>
	/// When false, Start does not run the start-up chain. The chain can then be started from the
	/// Inspector context menu, but that path does not call StaticDataLoader.Initialize.
	/// </summary>
	public bool autoInitilize = true;

	[Header("Main Menu")]
	public LoadingPanel loadingPanel;
	public PanelHandler homePanel;
	public MainMenuSceneController mainMenuController;

	/// <summary>
	/// For each sport, LoginCallback uses the assigned competition controller in preference to the
	/// training one, and skips the sport if neither is assigned.
	/// </summary>
	public ArcheryCompetition archeryCompetition;
	public BadmintonCompetitionGame badmintonCompetition;
	public PencakSilatTournament pencakSilatCompetition;
	public PoleVaultTournament poleVaultCompetition;
	public RowingCompetition rowingCompetition;
	public FootballCompetition footballCompetition;
	public SyncSwimmingCompetition syncSwimmingCompetition;
	public TrampolineTournamentManager trampolineCompetition;

	public ArcheryTraining archeryTraining;
	public BadmintonTraining badmintonTraining;
	public PencakSilatTrainingManager pencakSilatTraining;
	public PoleVaultTrainingGame poleVaultTraining;
	public RowingTrainingManager rowingTraining;
	public FootballTraining footballTraining;
	public SyncSwimmingTraining syncSwimmingTraining;
	public TrampolineTrainingManager trampolineTraining;

	private void Start()
	{
		if (autoInitilize)
		{
			StaticDataLoader.Initialize();
			InitializeApplicationManager();
		}

		// Audio is set up whether or not the chain runs. A volume is applied only if its
		// PlayerPrefs key exists, so on a fresh install AudioManager keeps its own defaults.
		AudioManager.InitializeAudioManager();
		if (PlayerPrefs.HasKey("BGMVolume"))
			AudioManager.SetBGMVolume(PlayerPrefs.GetFloat("BGMVolume"));
		if (PlayerPrefs.HasKey("SFXVolume"))
			AudioManager.SetSFXVolume(PlayerPrefs.GetFloat("SFXVolume"));
	}

	[ContextMenu("Initialize Application Manager")]
	private void InitializeApplicationManager()
	{
		// Both panels are optional, hence the null checks; the home panel stays hidden until
		// LoginCallback shows it.
		if (loadingPanel != null)
			loadingPanel.ShowLoading("Logging in...");

		if(homePanel != null)
			homePanel.DeactivatePanel();

		// First link of the chain; nothing after this runs unless the callback receives SUCCESS.
		ApplicationManager.Instance.Initialize(InitializeApplicationCallback);
	}

	private void InitializeApplicationCallback(ApplicationErrorCode errorCode)
	{
		if (errorCode == ApplicationErrorCode.SUCCESS)
		{
			Debug.Log("Finish Initialize");
			LoadData();
		}
		else
		{
			// On failure the chain ends here, with the loading panel still showing.
			Debug.Log("Error Initialize");
		}
	}

	private void LoadData()
	{
		// Login starts only after this reports SUCCESS.
		StaticDataLoader.LoadData(DataLoaderCallback);
	}

	private void DataLoaderCallback(ApplicationErrorCode errorCode)
	{
		if (errorCode == ApplicationErrorCode.SUCCESS)
		{
			Debug.Log("Finish Load Data");
			Login();
		}
		else
		{
			Debug.Log("Error Load Data");
		}
	}

	[ContextMenu("Login")]
	private void Login()
	{
		// Credentials come from PlayerPrefs; a missing key yields an empty string, which is still
		// sent.
		if(!isOffline)
			LoginManager.LoginQualetra(PlayerPrefs.GetString("LoginID"), PlayerPrefs.GetString("LoginPassword"), LoginQualetraCallback);
		else
		{
			// Skips the LoginManager step and sends the account API the same three fields, with an
			// empty session.
			BsonDocument bsonDocument = new BsonDocument();
			bsonDocument["LoginID"] = "testplayer#0001";
			bsonDocument["LoginMethod"] = "DalvevanID";
			bsonDocument["SessionID"] = string.Empty;

			HttpNetwork.Post(ServerUrls.GetUrl("/api/account/login"), bsonDocument, LoginCallback);
		}
	}

	private void LoginQualetraCallback(ApplicationErrorCode errorCode, BsonDocument data)
	{
		if (errorCode == ApplicationErrorCode.SUCCESS)
		{
			BsonDocument bsonDocument = new BsonDocument();
			// AsString throws if the LoginManager result lacks a string DalvevanID or SessionID.
			bsonDocument["LoginID"] = data["DalvevanID"].AsString;
			bsonDocument["LoginMethod"] = "DalvevanID";
			bsonDocument["SessionID"] = data["SessionID"].AsString;

			HttpNetwork.Post(ServerUrls.GetUrl("/api/account/login"), bsonDocument, LoginCallback);
		}
		else
		{
			Debug.Log(errorCode);
		}
	}

	private void LoginCallback(BsonDocument data)
	{
		Debug.Log("<color=red>LoginCallback</color>");
		// The token is stored first, before PlayerData and the controllers are set up; AsString
		// throws if the reply has no string Token.
		HttpNetwork.SetToken(data["Token"].AsString);
		PlayerData.SetupPlayerData(data);

		if (loadingPanel != null)
			loadingPanel.HideLoading();

		if (homePanel != null)
			homePanel.ActivatePanel();

		if(mainMenuController != null)
			mainMenuController.InitializeMenu();

		// GameManager's static SportType, GameType and ConquestID are set just before each
		// InitializeBaseController, so every controller starts with its own values. Training
		// branches leave ConquestID as it was. The statics end up holding the last assigned sport
		// in this order. For example, with archeryCompetition and rowingTraining both set, they
		// finish as Rowing and Training, with ConquestID still 1 from archery.
		if (archeryCompetition != null)
		{
			GameManager.SportType = Sport.Archery;
			GameManager.GameType = Game.GameType.Conquest;
			GameManager.ConquestID = 1;

			archeryCompetition.InitializeBaseController();
		}
		else if (archeryTraining != null)
		{
			GameManager.SportType = Sport.Archery;
			GameManager.GameType = Game.GameType.Training;

			archeryTraining.InitializeBaseController();
		}

		if (badmintonCompetition != null)
		{
			GameManager.SportType = Sport.Badminton;
			GameManager.GameType = Game.GameType.Conquest;
			GameManager.ConquestID = 1;

			badmintonCompetition.InitializeBaseController();
		}
		else if (badmintonTraining != null)
		{
			GameManager.SportType = Sport.Badminton;
			GameManager.GameType = Game.GameType.Training;

			badmintonTraining.InitializeBaseController();
		}
		
		if (footballCompetition != null)
		{
			GameManager.SportType = Sport.Football;
			GameManager.GameType = Game.GameType.Conquest;
			GameManager.ConquestID = 1;

			footballCompetition.InitializeBaseController();
		}
		else if (footballTraining != null)
		{
			GameManager.SportType = Sport.Football;
			GameManager.GameType = Game.GameType.Training;

			footballTraining.InitializeBaseController();
		}

		if (pencakSilatCompetition != null)
		{
			GameManager.SportType = Sport.PencakSilat;
			GameManager.GameType = Game.GameType.Conquest;
			GameManager.ConquestID = 1;

			pencakSilatCompetition.InitializeBaseController();
		}
		else if (pencakSilatTraining != null)
		{
			GameManager.SportType = Sport.PencakSilat;
			GameManager.GameType = Game.GameType.Training;

			pencakSilatTraining.InitializeBaseController();
		}

		if (poleVaultCompetition != null)
		{
			GameManager.SportType = Sport.PoleVault;
			GameManager.GameType = Game.GameType.Conquest;
			GameManager.ConquestID = 1;

			poleVaultCompetition.InitializeBaseController();
		}
		else if (poleVaultTraining != null)
		{
			GameManager.SportType = Sport.PoleVault;
			GameManager.GameType = Game.GameType.Training;

			poleVaultTraining.InitializeBaseController();
		}

		if (rowingCompetition != null)
		{
			GameManager.SportType = Sport.Rowing;
			GameManager.GameType = Game.GameType.Conquest;
			GameManager.ConquestID = 1;

			rowingCompetition.InitializeBaseController();
		}
		else if (rowingTraining != null)
		{
			GameManager.SportType = Sport.Rowing;
			GameManager.GameType = Game.GameType.Training;

			rowingTraining.InitializeBaseController();
		}

		if (syncSwimmingCompetition != null)
		{
			GameManager.SportType = Sport.SynchronizeSwimming;
			GameManager.GameType = Game.GameType.Conquest;
			GameManager.ConquestID = 1;

			syncSwimmingCompetition.InitializeBaseController();
		}
		else if (syncSwimmingTraining != null)
		{
			GameManager.SportType = Sport.SynchronizeSwimming;
			GameManager.GameType = Game.GameType.Training;

			syncSwimmingTraining.InitializeBaseController();
		}

		if (trampolineCompetition != null)
		{
			GameManager.SportType = Sport.Trampoline;
			GameManager.GameType = Game.GameType.Conquest;
			GameManager.ConquestID = 1;

			trampolineCompetition.InitializeBaseController();
		}
		else if (trampolineTraining != null)
		{
			GameManager.SportType = Sport.Trampoline;
			GameManager.GameType = Game.GameType.Training;

			trampolineTraining.InitializeBaseController();
		}
	}
}
