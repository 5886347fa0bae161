/*
 * Drives the startup sequence as a chain of callbacks. Load connects to PlayFab. The login result,
 * or the offline state, leads to purchaser setup. The purchaser's callback starts the save-data
 * load. HandleSaveDataLoad sets up the game manager and, after a short delay, ends loading and
 * unpauses the game. At each stage it broadcasts a LoadingState to the Actions registered for that
 * state, so screens can follow progress. The PlayFab ID found at login is kept in a field between
 * the purchaser step and the save-data step. A formatted error text and an exception can be stored
 * for others to read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;

public class LoadingManager : MonoBehaviour
{
	// Set This in the root (cross-scene) object of your game near where you set your other PlayFab configuration, e.g. SetupAndInitialize()
	[HideInInspector]
	public static string PlayfabTitleID = "YOUR_PLAYFAB_TITLE_ID";

	/// <summary>
	/// Holds one handler list per LoadingState. Every enum value needs an entry here, because
	/// subscribe, unsubscribe and broadcast index the dictionary directly and throw
	/// KeyNotFoundException for a missing state.
	/// </summary>
	Dictionary<LoadingState, List<Action>> subscribers = new Dictionary<LoadingState, List<Action>> {
		{ LoadingState.PLAYFAB_CONNECTING, new List<Action>() },
		{ LoadingState.PURCHASER_SETUP, new List<Action>() },
		{ LoadingState.LOCAL_LOADING, new List<Action>() },
		{ LoadingState.SYNCING_GAME_DATA, new List<Action>() },
		{ LoadingState.SYNCING_TOWER_DATA, new List<Action>() },
		{ LoadingState.SYNCING_OTHER_DATA, new List<Action>() },
		{ LoadingState.GAMEMANGER_SETUP_COMPLETE, new List<Action>() },
		{ LoadingState.GAMEMANGER_SETUP_START, new List<Action>() },
		{ LoadingState.FINISHED_LOADING, new List<Action>() },
		{ LoadingState.CREATING_PROFILE, new List<Action>() },
		{ LoadingState.FAILED_LOAD, new List<Action>() }
	};

	public enum LoadingState
	{
		LOCAL_LOADING, PLAYFAB_CONNECTING, PURCHASER_SETUP, SYNCING_GAME_DATA, SYNCING_TOWER_DATA, SYNCING_OTHER_DATA, CREATING_PROFILE, GAMEMANGER_SETUP_START, GAMEMANGER_SETUP_COMPLETE, FINISHED_LOADING, FAILED_LOAD
	}

	public PlayFabManager playfabManager;
	public Purchaser purchaser;
	public GameManager gameManager;
	public GameDefinitions gameDefinitions;
	public LoadingScreen loadingScreen;

	/// <summary>
	/// Set in HandlePurchaserInitialize and read by HandleLoadGameData; it is null when the device
	/// is offline or login failed.
	/// </summary>
	private string playfabID;

	private string errorMessageFormattedText = string.Empty;
	private Exception errorMessageBaseError;

	/// <summary>
	/// A second registration of the same delegate is ignored, so a handler runs at most once per
	/// broadcast.
	/// </summary>
	public void SubscribeLoading(LoadingState type, Action action)
	{
		if (!subscribers[type].Contains(action)) { subscribers[type].Add(action); }
	}

	public void UnsubscribeLoading(LoadingState type, Action subscriber)
	{
		if (subscribers[type].Contains(subscriber)) { subscribers[type].Remove(subscriber); }
	}

	/// <summary>
	/// Runs handlers in subscription order over the live list, so a handler must not subscribe or
	/// unsubscribe for the same state during the broadcast, or the foreach throws
	/// InvalidOperationException.
	/// </summary>
	public void BroadCast(LoadingState type)
	{
		foreach (Action subscriber in subscribers[type]) { subscriber(); }
	}

	/// <summary>
	/// Shows the loading screen before any stage runs and clears any earlier error text and
	/// exception.
	/// </summary>
	void Awake()
	{
		loadingScreen.gameObject.SetActive(true);

		errorMessageBaseError = null;
		errorMessageFormattedText = string.Empty;
	}

	public void Load()
	{
		BroadCast(LoadingState.PLAYFAB_CONNECTING);

		playfabManager.SetupAndInitialize();

		HandlePlayfabLogin();
	}

	void HandlePlayfabLogin()
	{
		// With no network the login is skipped and loading goes on with a null PlayFab ID.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			HandlePurchaserInitialize(null);
		}
		else
		{
			playfabManager.Login(
				PlayfabTitleID,
				(LoginResult result) =>
				{
					string playfabId = result.PlayFabId;
					Debug.Log("Got PlayfabID: " + playfabId);

					if (result.NewlyCreated) { Debug.Log("(new account)"); }
					else { Debug.Log("(existing account)"); }

					PlayFabManager.Instance.PlayfabPlayerID = playfabId;

					// Only a non-null, non-empty ID is written to PlayerPrefs, so an empty result
					// leaves any stored ID in place.
					if (playfabId != null)
					{
						if (playfabId != string.Empty) { PlayerPrefs.SetString(PlayFabManager.PREF_PLAYFAB_PLAYER_ID, playfabId); }
					}

					HandlePurchaserInitialize(playfabId);
				},
				(PlayFabError error) =>
				{
					Debug.Log("PLAYFAB LOGIN FAILED");
					Debug.Log("Tried logging in with TitleId: " + PlayfabTitleID);
					Debug.Log("Error logging in player with custom ID: ");
					Debug.Log(error.ErrorMessage);

					// A failed login does not stop loading; it continues like the offline path
					// with a null ID.
					PlayFabManager.Instance.PlayfabPlayerID = null;

					HandlePurchaserInitialize(null);
				}
			);
		}
	}

	void HandlePurchaserInitialize(string playerPlayfabID)
	{
		BroadCast(LoadingState.PURCHASER_SETUP);		
		// Stored so that the parameterless HandleLoadGameData, passed to the purchaser as its
		// completion callback, can hand the ID to SaveDataManager.Load.
		playfabID = playerPlayfabID;
		purchaser.InitializePurchasing(playerPlayfabID, this, new Action(HandleLoadGameData));
	}

	void HandleLoadGameData()
	{
		BroadCast(LoadingState.LOCAL_LOADING);

		// Both arrays are built in business order 0 to 9, with each overseer array and meta entry
		// at the same index as its business.
		SaveDataManager.Load(this, playfabID, purchaser,
			new OverseerDefinition[][] {
				gameDefinitions.business0Overseers,
				gameDefinitions.business1Overseers,
				gameDefinitions.business2Overseers,
				gameDefinitions.business3Overseers,
				gameDefinitions.business4Overseers,
				gameDefinitions.business5Overseers,
				gameDefinitions.business6Overseers,
				gameDefinitions.business7Overseers,
				gameDefinitions.business8Overseers,
				gameDefinitions.business9Overseers
			},
			new BusinessMeta[] {
				gameDefinitions.business0Meta,
				gameDefinitions.business1Meta,
				gameDefinitions.business2Meta,
				gameDefinitions.business3Meta,
				gameDefinitions.business4Meta,
				gameDefinitions.business5Meta,
				gameDefinitions.business6Meta,
				gameDefinitions.business7Meta,
				gameDefinitions.business8Meta,
				gameDefinitions.business9Meta
			},
			gameDefinitions.minionUpgradeDefinitions);
	}

	/// <summary>
	/// Public entry for the loaded save data. If setup returns false, loading stops here with only
	/// a logged error, and FINISHED_LOADING is never broadcast.
	/// </summary>
	public void HandleSaveDataLoad(SaveData _saveData, string playerPlayfabID)
	{
		BroadCast(LoadingState.GAMEMANGER_SETUP_START);		
		bool setupComplete = gameManager.SetupAndInitialize(_saveData, purchaser, gameDefinitions, playerPlayfabID);

		if (setupComplete)
		{
			BroadCast(LoadingState.GAMEMANGER_SETUP_COMPLETE);			
			HandleFinishedLoading(0.5f);
		}
		else
		{
			Debug.LogError("LoadingManager.HandleSaveDataLoad - gameManager setup returned false??? This shouldn't happen");
		}
	}

	public void HandleFinishedLoading(float delay)
	{
		// Invoke finds the method by its name string, so renaming FinishedLoading breaks this
		// without a compile error. With 0.5 from HandleSaveDataLoad, the finish runs half a second
		// later, measured in time that follows Time.timeScale.
		Invoke("FinishedLoading", delay);
	}

	void FinishedLoading()
	{
		// The loading listeners hear of the end first, then the game-wide GameStart message goes
		// out, and only then is the game unpaused.
		BroadCast(LoadingState.FINISHED_LOADING);		
		GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.GameStart);

		gameManager.UnpauseGame();
	}

	public void SetLoadingErrorMessage(string formattedMessage, Exception e)
	{
		errorMessageFormattedText = formattedMessage; 
		errorMessageBaseError = e;
	}

	public String ErrorMessageFormattedText { get { return errorMessageFormattedText; } }
	public Exception ErrorMessageBaseError { get { return errorMessageBaseError; } }
}
