// Stand-in for the PlayFab client SDK (game server and sign-in): LoginWithCustomID gives a stable PlayFabId made
// from the custom id (NewlyCreated only the first time; fails without internet), GetUserData/UpdateUserData keep each player's key/value
// records in PlayFabSettings.StoreFolder/store.json, so a later run finds them. Callbacks run at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        // The host sets this to DIR/playfab; null keeps the store in memory for this process only.
        public static string StoreFolder;
    }

    public class PlayFabError
    {
        public string ErrorMessage;
        public string ErrorDetails;
    }

    public static class PlayFabClientAPI
    {
        class Store
        {
            public Dictionary<string, string> Accounts { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, Dictionary<string, string>> UserData { get; set; } = new Dictionary<string, Dictionary<string, string>>();
        }

        static string loggedInId;
        static Store memoryStore = new Store();

        // Forgets the sign-in (and the in-memory store used when StoreFolder is null).
        public static void Reset()
        {
            loggedInId = null;
            memoryStore = new Store();
        }

        static string StorePath { get { return Path.Combine(PlayFabSettings.StoreFolder, "store.json"); } }

        static Store Load()
        {
            if (PlayFabSettings.StoreFolder == null) return memoryStore;
            return File.Exists(StorePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(StorePath)) : new Store();
        }

        static void Save(Store store)
        {
            if (PlayFabSettings.StoreFolder == null) return;
            Directory.CreateDirectory(PlayFabSettings.StoreFolder);
            File.WriteAllText(StorePath, JsonSerializer.Serialize(store));
        }

        static bool NeedsLogin(Action<PlayFabError> errorCallback)
        {
            if (loggedInId != null) return false;
            Console.Error.WriteLine("PlayFab stand-in: call made before login");
            errorCallback?.Invoke(new PlayFabError { ErrorMessage = "Must be logged in to call this method", ErrorDetails = "NotLoggedIn" });
            return true;
        }

        /// <summary>
        /// request.TitleId is never read here; the real service logs in to the title it names.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
            {
                errorCallback?.Invoke(new PlayFabError { ErrorMessage = "Cannot connect to server", ErrorDetails = "ConnectionError" });
                return;
            }
            Store store = Load();
            string id;
            bool newlyCreated = !store.Accounts.TryGetValue(request.CustomId ?? "", out id);
            if (newlyCreated)
            {
                if (!request.CreateAccount)
                {
                    errorCallback?.Invoke(new PlayFabError { ErrorMessage = "User not found", ErrorDetails = "AccountNotFound" });
                    return;
                }
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(request.CustomId ?? ""));
                // The id is the first 8 bytes of the custom id's SHA-256, written as 16 upper-case
                // hex digits. The same custom id therefore gives the same id in every store,
                // whereas the real service assigns its own id.
                id = Convert.ToHexString(hash, 0, 8);
                store.Accounts[request.CustomId ?? ""] = id;
                Save(store);
            }
            loggedInId = id;
            resultCallback?.Invoke(new LoginResult { PlayFabId = id, NewlyCreated = newlyCreated });
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (NeedsLogin(errorCallback)) return;
            Dictionary<string, string> records;
            Load().UserData.TryGetValue(request.PlayFabId ?? loggedInId, out records);
            GetUserDataResult result = new GetUserDataResult { Data = new Dictionary<string, UserDataRecord>() };
            if (records != null)
                foreach (KeyValuePair<string, string> entry in records)
                    if (request.Keys == null || request.Keys.Contains(entry.Key))
                        result.Data[entry.Key] = new UserDataRecord { Value = entry.Value };
            resultCallback?.Invoke(result);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (NeedsLogin(errorCallback)) return;
            Store store = Load();
            Dictionary<string, string> records;
            if (!store.UserData.TryGetValue(loggedInId, out records)) store.UserData[loggedInId] = records = new Dictionary<string, string>();
            if (request.Data != null)
                foreach (KeyValuePair<string, string> entry in request.Data) records[entry.Key] = entry.Value;
            Save(store);
            resultCallback?.Invoke(new UpdateUserDataResult());
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest
    {
        public string TitleId;
        public bool CreateAccount;
        public string CustomId;
    }

    public class LoginResult
    {
        public string PlayFabId;
        public bool NewlyCreated;
    }

    public class GetUserDataRequest
    {
        public string PlayFabId;
        public List<string> Keys;
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    /// <summary>
    /// Only Value is carried here; the real record also holds its last update time and its
    /// permission.
    /// </summary>
    public class UserDataRecord
    {
        public string Value;
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult { }
}
