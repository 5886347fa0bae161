/*
 * Wraps PlayFab client calls for a Unity game, passing each result or error straight to
 * caller-supplied callbacks. Login uses the Android device id as a custom id. GetUserData reads
 * the player's key-value data and UpdateUserData writes it. GetUserData sends PlayfabPlayerID,
 * which SetupAndInitialize resets to null.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;

public class PlayFabManager : MonoBehaviour {

	public static string PREF_PLAYFAB_PLAYER_ID = "PREF_PLAYFAB_PLAYER_ID";

	[HideInInspector]
	public static PlayFabManager Instance;

	[HideInInspector]
	public string PlayfabPlayerID;		//the playfab player id

	public void SetupAndInitialize () {
		// Whichever component calls this last becomes the shared static Instance.
		Instance = this;
		PlayfabPlayerID = null;
	}

	public void Login (string titleId, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) {

		//Get Android Device Id
		AndroidJavaClass clsUnity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");  
		AndroidJavaObject objActivity = clsUnity.GetStatic<AndroidJavaObject>("currentActivity");  
		AndroidJavaObject objResolver = objActivity.Call<AndroidJavaObject>("getContentResolver");     
		AndroidJavaClass clsSecure = new AndroidJavaClass("android.provider.Settings$Secure");  
		// The id is read through JNI from Settings.Secure, so this path only works on an Android
		// player.
		string deviceId = clsSecure.CallStatic<string>("getString", objResolver, "android_id");

		LoginWithCustomIDRequest loginreq = new LoginWithCustomIDRequest{
			TitleId = titleId,
			CreateAccount = true,
			CustomId = deviceId
		};

		PlayFabClientAPI.LoginWithCustomID (loginreq, resultCallback, errorCallback);
	}

	public void GetUserData (List<string> _keys, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback) {
		//Get PlayFab user's saved data
		GetUserDataRequest request = new GetUserDataRequest{
			PlayFabId = PlayfabPlayerID,
			Keys = _keys
		};
		PlayFabClientAPI.GetUserData (request, resultCallback, errorCallback);
	}

	public void UpdateUserData (Dictionary<string, string> _data, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback) {
		// With no PlayFabId set, the data is written to the currently logged-in player.
		UpdateUserDataRequest request = new UpdateUserDataRequest {
			Data = _data,
		};

		PlayFabClientAPI.UpdateUserData (request, resultCallback, errorCallback);
	}
}
