/*
 * Loads, reconciles and saves one player's game state as a single JSON document kept in a local
 * file and, when a PlayFab account is available, in PlayFab user data. Load finds a writable save
 * directory and reads or creates the local document. It then either passes that document straight
 * to SendSaveDataToLoadingManager or first asks PlayFab for a cloud copy, trying the single
 * FULL_GAME_DATA record and falling back to the older per-section records. Cloud and local copies
 * are compared by lifetime money earned, and the larger one is loaded. Static flags carry state
 * across these callbacks; Load resets them at the start of each run, and Save rebuilds the same
 * key layout from a SaveData.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Handles all game saving and loading
/// </summary>
public class SaveDataManager
{
    /// <summary>
    /// Enum used to retrieve all the different player data sections that need to be loaded from the cloud
    /// </summary>
    public enum OnlineSaveSections { REGION_DATA, ALCHEMY_DATA, ADBOOST_DATA, GAME_DATA, MINION_DATA, MINION_UPGRADE_DATA, MONEY_DATA, NECROMANCY_DATA, STORE_DATA, TUTORIAL_DATA, OVERSEER_DATA}

    /// <summary>
    /// Holds the save sections for the *new* format that we use. If offline data is still in the *old* format 
    /// then the player will be left without their latest save data. We will need to implement a method to make 
    /// this a seamless transition if this change was made a late in development as this cannot be changed.
    /// </summary>
    public enum NewOnlineSaveSections { FULL_GAME_DATA, GAME_DATA_CORRECTIONS }

    /// <summary>
    /// Name of game data file--gamedata.dat
    /// </summary>
    private static string fileName = "gamedata.dat";

    /// <summary>
    /// The PlayerPref key we use to set the player's preferred save location, we establish this as the
    /// "default" save path at startup.
    /// Save to Application.persistentDataPath (default save location for Unity)
    /// </summary>
    private static string FILE_SAVE_PATH_PREF = "PREFERRED_SAVE_FILE_PATH";

    /// <summary>
    /// this is used to determine whether to write to file after syncing with cloud during first save
    /// </summary>
    static bool newLocalGameCreated = false;
    /// <summary>
    /// Set during sync when a brand new local game finds no usable cloud save. Together with
    /// newLocalGameCreated it makes SendSaveDataToLoadingManager push the fresh profile to the
    /// cloud once, after which both flags are cleared.
    /// </summary>
    static bool noCloudSaveFound = false;

    /// <summary>
    /// check if we are currently writing to local file, prevent collisions
    /// </summary>
    private static bool alreadyWritingLocal = false;

    #region LOAD SAVED DATA

    /// <summary>
    /// Entry point for loading. The SaveData result is not returned but handed to
    /// loadingManager.HandleSaveDataLoad, possibly later from a PlayFab callback. A null
    /// playfabPlayerID skips all cloud work. The definition arrays are passed along unchanged so
    /// the final conversion can pair saved values with their definitions; businessOverseerDefs and
    /// businessMetaDefs need at least ten entries each because conversion indexes businesses 0 to
    /// 9.
    /// </summary>
    public static void Load(LoadingManager loadingManager, string playfabPlayerID, Purchaser purchaser, OverseerDefinition[][] businessOverseerDefs, BusinessMeta[] businessMetaDefs, MinionUpgradeDefinition[] minionUpgradeDefs)
    {
        try
        {
            //Set our flags to false at beginning
            alreadyWritingLocal = false;
            // These flags are static and outlive a call, so values left by an earlier load would
            // otherwise decide the first-time cloud upload for this run.
            newLocalGameCreated = false;
            noCloudSaveFound = false;

            //first load local  
            JSONObject localData = LoadLocalData(loadingManager);

            // With an ID the method returns before any cloud response arrives, and the load
            // finishes inside the sync callbacks.
            if (playfabPlayerID != null)
            {
                SyncLocalWithCloudData(loadingManager,localData, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
            }                          
            else            
                SendSaveDataToLoadingManager(loadingManager,localData, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);     
        }
        catch (Exception ex)
        {
            // An error message set earlier is kept. For example, LoadLocalData records one and
            // returns null when no path is usable; with no player ID, converting that null then
            // throws, and this catch leaves the first message in place. Only an otherwise
            // unexplained exception sets the generic message and broadcasts FAILED_LOAD.
            if (loadingManager.ErrorMessageBaseError == null)
            {
                loadingManager.SetLoadingErrorMessage("Unknown Loading Error Occured", ex);
                loadingManager.BroadCast(LoadingManager.LoadingState.FAILED_LOAD);
            }              
        }
    }

    /// <summary>
    /// Converts a JSONObject to Savedata by converting each previously converted separate data section into their
    /// own individual JSON object data section of the main game data json
    /// </summary>
    /// <param name="saveData"></param>
    /// <returns></returns>
    private static SaveData JSONToSaveData(JSONObject saveData, OverseerDefinition[][] businessOverseerDefs, BusinessMeta[] businessMeta, MinionUpgradeDefinition[] minionUpgradeDefs)
    {
        // Region keys are numbered 1 to 6 while overseer keys below are numbered 0 to 9.
        // createNewGameData and GameDataToJSON use the same names, so all three must change
        // together when a section is added or renamed.
        RegionData r1 = RegionData.fromJSON(saveData.GetField(RegionData.JSONName + "1"));
        RegionData r2 = RegionData.fromJSON(saveData.GetField(RegionData.JSONName + "2"));
        RegionData r3 = RegionData.fromJSON(saveData.GetField(RegionData.JSONName + "3"));
        RegionData r4 = RegionData.fromJSON(saveData.GetField(RegionData.JSONName + "4"));
        RegionData r5 = RegionData.fromJSON(saveData.GetField(RegionData.JSONName + "5"));
        RegionData r6 = RegionData.fromJSON(saveData.GetField(RegionData.JSONName + "6"));
        AlchemyData ald = AlchemyData.fromJSON(saveData.GetField(AlchemyData.JSONName));
        AdBoostData abd = AdBoostData.fromJSON(saveData.GetField(AdBoostData.JSONName));
        GameData gd = GameData.fromJSON(saveData.GetField(GameData.JSONName));
        MinionData md = MinionData.fromJSON(saveData.GetField(MinionData.JSONName));
        MoneyData mod = MoneyData.fromJSON(saveData.GetField(MoneyData.JSONName));
        NecromancyData nd = NecromancyData.fromJSON(saveData.GetField(NecromancyData.JSONName));
        StoreData sd = StoreData.fromJSON(saveData.GetField(StoreData.JSONName));
        TutorialData td = TutorialData.fromJSON(saveData.GetField(TutorialData.JSONName));

        // Exactly ten businesses are read. Each row holds one Overseer per definition for that
        // business, not one per saved entry.
        Overseer[][] overseers = new Overseer[10][];

        // Business i is paired with businessOverseerDefs[i] and businessMeta[i], the same index
        // GameDataToJSON used when it wrote key i.
        overseers[0] = JSONToOverseers(saveData, OverseerData.JSONName + "0", businessOverseerDefs[0], businessMeta[0]);
        overseers[1] = JSONToOverseers(saveData, OverseerData.JSONName + "1", businessOverseerDefs[1], businessMeta[1]);
        overseers[2] = JSONToOverseers(saveData, OverseerData.JSONName + "2", businessOverseerDefs[2], businessMeta[2]);
        overseers[3] = JSONToOverseers(saveData, OverseerData.JSONName + "3", businessOverseerDefs[3], businessMeta[3]);
        overseers[4] = JSONToOverseers(saveData, OverseerData.JSONName + "4", businessOverseerDefs[4], businessMeta[4]);
        overseers[5] = JSONToOverseers(saveData, OverseerData.JSONName + "5", businessOverseerDefs[5], businessMeta[5]);
        overseers[6] = JSONToOverseers(saveData, OverseerData.JSONName + "6", businessOverseerDefs[6], businessMeta[6]);
        overseers[7] = JSONToOverseers(saveData, OverseerData.JSONName + "7", businessOverseerDefs[7], businessMeta[7]);
        overseers[8] = JSONToOverseers(saveData, OverseerData.JSONName + "8", businessOverseerDefs[8], businessMeta[8]);
        overseers[9] = JSONToOverseers(saveData, OverseerData.JSONName + "9", businessOverseerDefs[9], businessMeta[9]);

        JSONObject upgradeJSON = saveData.GetField(MinionUpgradeData.JSONName);
        // The result is sized by the definition list, not by what was saved. Saved upgrades whose
        // identifier matches no definition are ignored, and definitions with no saved entry start
        // from a default MinionUpgradeData. For example, 5 definitions and a save holding 3 of
        // them yield 5 upgrades, 2 of them fresh.
        MinionUpgrade[] minionUpgrades = new MinionUpgrade[minionUpgradeDefs.Length];
        for (int i = 0; i < minionUpgradeDefs.Length; i++)
        {
            MinionUpgradeDefinition definition = minionUpgradeDefs[i];
            if (upgradeJSON.HasField(definition.upgradeIdentifier))
            {
                JSONObject upgradeUserData = upgradeJSON.GetField(definition.upgradeIdentifier);
                minionUpgrades[i] = new MinionUpgrade(definition, MinionUpgradeData.fromJSON(upgradeUserData));
            }
            else
            {
                minionUpgrades[i] = new MinionUpgrade(definition, new MinionUpgradeData());
            }
        }
        return new SaveData(r1, r2, r3, r4, r5, r6, abd,ald, gd, md, mod,nd,sd,td,overseers, minionUpgrades);
    }

    /// <summary>
    /// Builds one business's overseers the same way as the upgrades: one entry per definition,
    /// looked up in the saved section by the definition's SaveIdentifier, with a default
    /// OverseerData when it is absent. The identifiers must match the ones OverseerDataToJSON
    /// writes from Overseer.SaveIdentifier, or that overseer's saved progress is replaced by
    /// defaults.
    /// </summary>
    private static Overseer[] JSONToOverseers(JSONObject saveData, string saveIdentifier, OverseerDefinition[] overseerDefinitions, BusinessMeta businessMeta)
    {
        JSONObject allOverseersForBusiness = saveData.GetField(saveIdentifier);
        Overseer[] overseers = new Overseer[overseerDefinitions.Length];

        for (int i = 0; i < overseerDefinitions.Length; i++)
        {
            OverseerDefinition overseerDef = overseerDefinitions[i];
            if (allOverseersForBusiness.HasField(overseerDef.SaveIdentifier))
            {
                JSONObject overseerUserData = allOverseersForBusiness.GetField(overseerDef.SaveIdentifier);
                overseers[i] = new Overseer(overseerDef, OverseerData.fromJSON(overseerUserData),businessMeta);
            }
            else
            {
                overseers[i] = new Overseer(overseerDef, new OverseerData(),businessMeta);
            }              
        }
        return overseers;
    }

    /// <summary>
    /// Load previously saved data from all game data files
    /// </summary>
    /// <param name="_loadingManager"></param>
    /// <returns></returns>
    private static JSONObject LoadLocalData(LoadingManager _loadingManager)
    {
        // Passing null as the default makes an absent preference come back as null, so the test
        // below covers both a missing and a blank stored path.
        string filePath = PlayerPrefs.GetString(FILE_SAVE_PATH_PREF, null);

        // First run or reset. The directory is chosen in order of preference: an existing save
        // under persistentDataPath, then persistentDataPath if it is writable, then whatever
        // SaveUtility.BestPath offers. The choice is stored in PlayerPrefs so that later saves use
        // it.
        if (filePath == null || filePath == string.Empty)
        {
            // Removes any blank value, so the key is either rewritten below with a real path or
            // left absent.
            PlayerPrefs.DeleteKey(FILE_SAVE_PATH_PREF);
            Debug.Log("Save Path Null, trying default path");
            string persistentDataPath = Application.persistentDataPath;
            var file = new FileInfo(Path.Combine(persistentDataPath, fileName));
            // An existing file here is used as is, without the writability test applied in the
            // next branch.
            if (file.Exists)
            {
                Debug.Log("Default file exists, using Default Path");
                filePath = persistentDataPath;
                PlayerPrefs.SetString(FILE_SAVE_PATH_PREF, filePath);
            }
            else if (SaveUtility.IsDirectoryWritable(Application.persistentDataPath))
            {
                Debug.Log("Default path works, using Default Path");
                filePath = persistentDataPath;
                PlayerPrefs.SetString(FILE_SAVE_PATH_PREF, filePath);
            }
            else
            {
                Debug.Log("Default path dos NOT work, getting next best path");
                // A null from BestPath means no directory qualified, and the load is marked as
                // failed.
                string bestPath = SaveUtility.BestPath();
                if (bestPath != null)
                {
                    filePath = bestPath;
                    PlayerPrefs.SetString(FILE_SAVE_PATH_PREF, filePath);
                }
                else
                {
                    Debug.Log("YIKES! No viable save paths were available");
                    filePath = null;
                    _loadingManager.SetLoadingErrorMessage("Unable to access any available file save paths.", new Exception("SaveDataManager.LoadLocalData no save paths were available, it returned null."));
                    _loadingManager.BroadCast(LoadingManager.LoadingState.FAILED_LOAD);
                }
            }
        }
        else
        {
            Debug.Log("Save Path saved as pref: " + filePath);
            // A stored path is reused only while it stays writable. If access is lost the load
            // fails; the code does not move to another directory, where no save would be found.
            if (!SaveUtility.IsDirectoryWritable(filePath)) //makes sure we can actuall read / write to existing path (permission can revoked after game initial install)
            {
                _loadingManager.SetLoadingErrorMessage("Could not open existing save file, permission was denied.", new Exception("SaveDataManager.LoadLocalData existing save path was " + filePath + " but we can no longer access it."));
                filePath = null;
                _loadingManager.BroadCast(LoadingManager.LoadingState.FAILED_LOAD);
            }
        }

        // Both failure branches above leave filePath null and end here. Null is returned, so no
        // local data reaches the callers.
        if (filePath == null)
        {
            Debug.Log("Save Path is null: " + filePath);
            _loadingManager.SetLoadingErrorMessage("Unable to access any available file save paths.", new Exception("SaveDataManager.LoadLocalData no save paths were available, it returned null."));
            _loadingManager.BroadCast(LoadingManager.LoadingState.FAILED_LOAD);
            return null;
        }
        string fullPath = Path.Combine(filePath, fileName);
        var fileInfo = new FileInfo(fullPath);

        Debug.Log("File Path: " + fullPath);

        // A missing save file in the chosen directory counts as a new game. Default data is built
        // and written at once, and the flag lets the cloud sync and SendSaveDataToLoadingManager
        // decide whether to push this fresh profile online.
        if (!fileInfo.Exists)
        {
            //File does not exist yet, new game
            JSONObject newGameData = createNewGameData();           
            // The write result is not checked; the in-memory defaults are returned either way.
            SaveJSONToLocalFile(newGameData, filePath);

            //set flag to indicate game has not saved (including first save startup check)
            newLocalGameCreated = true;

            return newGameData;
        }

        //File does exist, load and return it
        try
        {
            Debug.Log("Loading Local...");

            //convert JSON text file to string format
            string saveDataString = string.Empty;
            // Lines are joined with no separator. This works because SaveJSONToLocalFile writes
            // the whole document on one line. A read exception other than
            // UnauthorizedAccessException is not caught here and reaches the catch in Load.
            StreamReader textReader = File.OpenText(fullPath); // Open the text file using a stream reader.
            string data = textReader.ReadLine(); //Read the first line of text               
            while (data != null)
            {
                saveDataString += data;
                data = textReader.ReadLine();
            }
            textReader.Close(); //Close the file.

            return new JSONObject(saveDataString, -2, false, false);
        }
        catch (UnauthorizedAccessException e)
        {
            Debug.Log("Cannot access local data");
            _loadingManager.SetLoadingErrorMessage("Failed trying to load existing local game data file", e);
            _loadingManager.BroadCast(LoadingManager.LoadingState.FAILED_LOAD);
            return null;
        }
    }

    /// <summary>
    /// Builds the default document for a new player with the same keys GameDataToJSON writes, so
    /// new and saved games share one layout. Data sections take each type's default toJSON output.
    /// Overseer and minion upgrade sections start as empty objects, which JSONToOverseers and
    /// JSONToSaveData turn into default entries for every definition.
    /// </summary>
    private static JSONObject createNewGameData()
    {
        JSONObject newGameData = new JSONObject();
        newGameData.AddField(RegionData.JSONName + "1", new RegionData().toJSON()); //region 1 data
        newGameData.AddField(RegionData.JSONName + "2", new RegionData().toJSON()); //region 2 data    
        newGameData.AddField(RegionData.JSONName + "3", new RegionData().toJSON()); //region 3 data
        newGameData.AddField(RegionData.JSONName + "4", new RegionData().toJSON()); //region 4 data
        newGameData.AddField(RegionData.JSONName + "5", new RegionData().toJSON()); //region 5 data
        newGameData.AddField(RegionData.JSONName + "6", new RegionData().toJSON()); //region 6 data
        newGameData.AddField(AdBoostData.JSONName, new AdBoostData().toJSON()); //adboost data
        newGameData.AddField(AlchemyData.JSONName, new AlchemyData().toJSON()); //alchemy data
        newGameData.AddField(GameData.JSONName, new GameData().toJSON()); //game data
        newGameData.AddField(MinionData.JSONName, new MinionData().toJSON()); //minion data
        newGameData.AddField(MoneyData.JSONName, new MoneyData().toJSON()); //money data
        newGameData.AddField(NecromancyData.JSONName, new NecromancyData().toJSON()); //necromancy data
        newGameData.AddField(StoreData.JSONName, new StoreData().toJSON()); //store data
        newGameData.AddField(TutorialData.JSONName, new TutorialData().toJSON()); //tutorial data

        // Ten empty overseer sections, keys 0 to 9, one for each business index read by
        // JSONToSaveData.
        newGameData.AddField(OverseerData.JSONName + "0", new JSONObject()); //overseer data - business 0
        newGameData.AddField(OverseerData.JSONName + "1", new JSONObject()); //overseer data - business 1
        newGameData.AddField(OverseerData.JSONName + "2", new JSONObject()); //overseer data - business 2
        newGameData.AddField(OverseerData.JSONName + "3", new JSONObject()); //overseer data - business 3
        newGameData.AddField(OverseerData.JSONName + "4", new JSONObject()); //overseer data - business 4
        newGameData.AddField(OverseerData.JSONName + "5", new JSONObject()); //overseer data - business 5
        newGameData.AddField(OverseerData.JSONName + "6", new JSONObject()); //overseer data - business 6
        newGameData.AddField(OverseerData.JSONName + "7", new JSONObject()); //overseer data - business 7
        newGameData.AddField(OverseerData.JSONName + "8", new JSONObject()); //overseer data - business 8
        newGameData.AddField(OverseerData.JSONName + "9", new JSONObject()); //overseer data - business 9

        newGameData.AddField(MinionUpgradeData.JSONName, new JSONObject()); //minion upgrade data

        return newGameData;
    }
    #endregion

    #region SAVE DATA
    /// <summary>
    /// Save the game to the local file
    /// </summary>
    /// <param name="data"></param>
    public static bool SaveLocalOnly(SaveData data)
    {
        // Writes to the directory stored in PlayerPrefs during loading, so a load must have stored
        // that path first.
        JSONObject allGameData = GameDataToJSON(data); //convert save data to JSON
        return SaveJSONToLocalFile(allGameData, PlayerPrefs.GetString(FILE_SAVE_PATH_PREF)); //write JSON to local file
    }

    /// <summary>
    /// Save the game to local file and cloud account
    /// </summary>
    /// <param name="data"></param>
    public static void Save(SaveData data)
    {
        // A null SaveData is rejected before conversion, because GameDataToJSON reads every one of
        // its fields.
        if (data == null)
        {
            Debug.LogError("SaveDataManager.SaveDataToLocal() was null, could not save.");
            return;
        }
                  
        // A local failure is only logged, and the cloud save below still runs.
        bool savedcorrectly = SaveLocalOnly(data);
        if (!savedcorrectly)
        {
            Debug.LogError("LOCAL SAVED FAILED: SaveDataManager.Save()");
        }

        //we were somehow disconnected from PlayFab (was initially connected; happens when game initially connects, but the lose connection)
        //or the playerID was lost at some point, attempt to log back into PlayFab account
        //if still no connection possible then proceed...
        if (PlayFabManager.Instance == null || PlayFabManager.Instance.PlayfabPlayerID == null)
        {
            // The manager exists but has no player ID, so the code logs in again and saves to the
            // cloud only once the login callback has stored the new ID. A failed login is only
            // logged, and the data stays local.
            if(PlayFabManager.Instance != null)
            {
                PlayFabManager.Instance.Login(LoadingManager.PlayfabTitleID,
                   (LoginResult result) =>
                   {
                        //update new player ID so we can save online
                        string playerID = result.PlayFabId;
                       Debug.Log("Got PlayfabID: " + playerID);
                       if (result.NewlyCreated)
                           Debug.Log("(new account)");
                       else
                           Debug.Log("(existing account)");

                       // The ID is stored first so that SaveOnline passes its own manager and ID
                       // check.
                       PlayFabManager.Instance.PlayfabPlayerID = result.PlayFabId;
                       SaveOnline(data);
                   },
                   (PlayFabError error) =>
                   {
                       Debug.Log("PLAYFAB LOGIN FAILED");
                       Debug.Log("Tried logging in with TitleId: " + LoadingManager.PlayfabTitleID);
                       Debug.Log("Error logging in player with custom ID: ");
                       Debug.Log(error.ErrorMessage);
                   });
            }else
            {
                // Without a PlayFabManager the save stays local only.
                return;
            }          
        }
        else
        {
            SaveOnline(data);
        }
    }

    /// <summary>
    /// Simply the save the game data to our playfab player account
    /// </summary>
    /// <param name="data"></param>
    private static void SaveOnline(SaveData data)
    {
        // Skips the cloud save without any message when there is no manager or player ID; Save
        // makes the reconnect attempt before calling this.
        if (PlayFabManager.Instance != null && PlayFabManager.Instance.PlayfabPlayerID != null)
        {
            JSONObject allGameData = GameDataToJSON(data); //convert save data to JSON
            Dictionary<string, string> documents = new Dictionary<string, string>();  //Migrating to 1-stop save
             // The whole state goes into the single FULL_GAME_DATA record, which
             // SyncLocalWithCloudData reads first. The old per-section keys are not written here.
             documents.Add(NewOnlineSaveSections.FULL_GAME_DATA.ToString(), allGameData.Print(false));
            // The success callback is empty and errors are only logged, so a failed cloud save is
            // not retried.
            PlayFabManager.Instance.UpdateUserData(documents, (UpdateUserDataResult result) => 
            { 
                //save complete - do nothing                  

            }, (PlayFabError error) => { Debug.Log(error.ErrorDetails); });          
        }
    }

    /// <summary>
    /// Convert the SaveData instance to its JSON data, which is a complete representation 
    /// of all the possible game data for a new player profile. Each separate data section
    /// is set in its own JSON data field with its own name
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static JSONObject GameDataToJSON(SaveData data)
    {
        // The key layout mirrors createNewGameData and JSONToSaveData. data must have all six
        // regions, every section object and at least ten businessOverseers rows set, because each
        // one is dereferenced here.
        JSONObject newGameData = new JSONObject();
        newGameData.AddField(RegionData.JSONName + "1", data.region1.toJSON()); //region 1 data
        newGameData.AddField(RegionData.JSONName + "2", data.region2.toJSON()); //region 2 data    
        newGameData.AddField(RegionData.JSONName + "3", data.region3.toJSON()); //region 3 data   
        newGameData.AddField(RegionData.JSONName + "4", data.region4.toJSON()); //region 4 data   
        newGameData.AddField(RegionData.JSONName + "5", data.region5.toJSON()); //region 5 data   
        newGameData.AddField(RegionData.JSONName + "6", data.region6.toJSON()); //region 6 data     
        newGameData.AddField(AdBoostData.JSONName, data.adBoostData.toJSON()); //adboost data
        newGameData.AddField(AlchemyData.JSONName, data.alchemyData.toJSON()); //alchemy data
        newGameData.AddField(GameData.JSONName, data.gameData.toJSON()); //game data
        newGameData.AddField(MinionData.JSONName, data.minionData.toJSON()); //minion data
        newGameData.AddField(MoneyData.JSONName, data.moneyData.toJSON()); //money data
        newGameData.AddField(NecromancyData.JSONName, data.necromancyData.toJSON()); //necromancy data
        newGameData.AddField(StoreData.JSONName, data.storeData.toJSON()); //Store data
        newGameData.AddField(TutorialData.JSONName, data.tutorialData.toJSON()); //Tutorial data

        // Row i of businessOverseers goes to key i, the index JSONToSaveData uses to pick that
        // business's definitions and BusinessMeta when reading back.
        newGameData.AddField(OverseerData.JSONName + "0", OverseerDataToJSON(data.businessOverseers[0])); //overseer data
        newGameData.AddField(OverseerData.JSONName + "1", OverseerDataToJSON(data.businessOverseers[1])); //overseer data
        newGameData.AddField(OverseerData.JSONName + "2", OverseerDataToJSON(data.businessOverseers[2])); //overseer data
        newGameData.AddField(OverseerData.JSONName + "3", OverseerDataToJSON(data.businessOverseers[3])); //overseer data
        newGameData.AddField(OverseerData.JSONName + "4", OverseerDataToJSON(data.businessOverseers[4])); //overseer data
        newGameData.AddField(OverseerData.JSONName + "5", OverseerDataToJSON(data.businessOverseers[5])); //overseer data
        newGameData.AddField(OverseerData.JSONName + "6", OverseerDataToJSON(data.businessOverseers[6])); //overseer data
        newGameData.AddField(OverseerData.JSONName + "7", OverseerDataToJSON(data.businessOverseers[7])); //overseer data
        newGameData.AddField(OverseerData.JSONName + "8", OverseerDataToJSON(data.businessOverseers[8])); //overseer data
        newGameData.AddField(OverseerData.JSONName + "9", OverseerDataToJSON(data.businessOverseers[9])); //overseer data

        newGameData.AddField(MinionUpgradeData.JSONName, MinionUpgradeDataToJSON(data.minionUpgrades)); //minion upgrade data

        return newGameData;
    }

    /// <summary>
    /// Keys each overseer by its SaveIdentifier, the key JSONToOverseers looks up when reading
    /// back.
    /// </summary>
    private static JSONObject OverseerDataToJSON(Overseer[] overseers)
    {
        JSONObject allOverseersJSON = new JSONObject();
        for (int i = 0; i < overseers.Length; i++)
        {
            allOverseersJSON.AddField(overseers[i].SaveIdentifier, overseers[i].toJSON());
        }
        return allOverseersJSON;
    }

    /// <summary>
    /// Keys each upgrade by UpgradeIdentifier, which is matched on load against
    /// MinionUpgradeDefinition.upgradeIdentifier.
    /// </summary>
    private static JSONObject MinionUpgradeDataToJSON(MinionUpgrade[] upgrades)
    {
        JSONObject allUpgradesJSON = new JSONObject();
        for (int i = 0; i < upgrades.Length; i++)
        {
            allUpgradesJSON.AddField(upgrades[i].UpgradeIdentifier, upgrades[i].toJSON());
        }
        return allUpgradesJSON;
    }
            
    /// <summary>
    /// Writes the document as one compact line to gamedata.dat inside directoryPath. Returns false
    /// when any exception occurs while creating or writing the file.
    /// </summary>
    private static bool SaveJSONToLocalFile(JSONObject gameData, string directoryPath)
    {
        // The static flag blocks a nested write while one is in progress; when the flag is already
        // set, nothing is written.
        if (!alreadyWritingLocal)
        {
            try
            {
                alreadyWritingLocal = true; //only set this while we actually save

                string fullPath = Path.Combine(directoryPath, fileName);

                // CreateText replaces any existing file, so each save rewrites the whole document.
                StreamWriter sw = File.CreateText(fullPath);
                sw.WriteLine(gameData.Print(false));
                sw.Close();
            }
            catch (Exception)
            {
                // Any failure, including a missing or unwritable directory, shows only in the
                // false result.
                return false;
            }
            finally
            {
                // The flag is cleared in finally so that an exception cannot leave it set and
                // block every later write.
                alreadyWritingLocal = false; //only set this while we actually save
            }
        }        
        return true;
    }

    #endregion

    #region Cloud Sync
    
    /// <summary>
    /// We need to check the local data against the current online data to ensure we are
    /// using the most up to date data (e.g. in the case the player played on another device), play progress could be lost otherwise.
    /// </summary>
    /// <param name="_loadingManager"></param>
    /// <param name="_localData"></param>
    /// <param name="businessOverseerDefs"></param>
    /// <param name="businessMetaDefs"></param>
    /// <param name="minionUpgradeDefs"></param>
    /// <param name="playfabPlayerID"></param>
    private static void SyncLocalWithCloudData(LoadingManager _loadingManager, JSONObject _localData,  OverseerDefinition[][] businessOverseerDefs, BusinessMeta[] businessMetaDefs, MinionUpgradeDefinition[] minionUpgradeDefs, string playfabPlayerID)
    {
        // Chooses between local and cloud data. Each branch in the callbacks either passes one
        // document to SendSaveDataToLoadingManager, reports a failed load, or returns when an
        // error has already been reported.
        try
        {
            //ensure for null
            if (PlayFabManager.Instance == null)
            {
                // Without a manager no cloud request can be made, so the local document is used as
                // is.
                Debug.Log("SyncLocalWithCloudData() - Could data was not reachable, returning local data");
                SendSaveDataToLoadingManager(_loadingManager, _localData, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
                return;
            }

            Debug.Log("SyncLocalWithCloudData() - trying to get data in NEW format...");

            //We need to be able to sync old save format with the new format that we use as of 7/30 released update, as we don't
            //want to lose our player's older data
            List<string> sectionsNew = new List<string>() { NewOnlineSaveSections.FULL_GAME_DATA.ToString() };
            // The first request asks only for the FULL_GAME_DATA record that SaveOnline writes. If
            // the key is absent the account has no save in that format, and the old per-section
            // records are tried instead.
            PlayFabManager.Instance.GetUserData(
                sectionsNew,
                (GetUserDataResult resultNew) => {

                    UserDataRecord dataRecordNew;

                    //Try with new method and if that fails then try old method
                    if (!resultNew.Data.TryGetValue(NewOnlineSaveSections.FULL_GAME_DATA.ToString(), out dataRecordNew))
                    {
                        Debug.Log("SyncLocalWithCloudData() - trying to get data in OLD format...");
                        tryOldDataSyncMethod(_loadingManager, _localData, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
                        return;
                    }                
                    // Each "no usable cloud data" branch below sets noCloudSaveFound only when a
                    // new local game was just created. That setting is what makes
                    // SendSaveDataToLoadingManager upload the fresh profile.
                    if (dataRecordNew == null)
                    {
                        Debug.Log("SyncLocalWithCloudData() - No online data available 2 - returning local data");
                        if (newLocalGameCreated)
                            noCloudSaveFound = true;

                        SendSaveDataToLoadingManager(_loadingManager, _localData, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
                        return;
                    }

                    Debug.Log("SyncLocalWithCloudData() - data found in NEW format...");  

                    // To take part in the comparison, the online document must have a money
                    // section containing allTimeMoneyGained. Anything less is treated as no cloud
                    // save.
                    JSONObject gamedataOnline = new JSONObject(dataRecordNew.Value, -2, false, false);
                    if (gamedataOnline == null || !gamedataOnline.HasField(MoneyData.JSONName))
                    {
                        if (newLocalGameCreated)
                            noCloudSaveFound = true;

                        Debug.Log("SyncLocalWithCloudData() - No online data available 4 - returning local data " + (gamedataOnline != null ? string.Empty : "full game data null") + (gamedataOnline.HasField(MoneyData.JSONName) ? string.Empty : "no money data section "));
                        SendSaveDataToLoadingManager(_loadingManager, _localData, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
                        return;
                    }

                    JSONObject onlineMoneyData = gamedataOnline.GetField(MoneyData.JSONName);

                    if (onlineMoneyData == null || !onlineMoneyData.HasField("allTimeMoneyGained"))
                    {
                        if (newLocalGameCreated)
                            noCloudSaveFound = true;

                        Debug.Log("SyncLocalWithCloudData() - No online data available 3 - returning local data");
                        SendSaveDataToLoadingManager(_loadingManager, _localData, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
                        return;
                    }                   
                               
                    Debug.Log("SyncLocalWithCloudData() - checking local data against cloud data");
                    MoneyData onlineMoneyDataCompleted = MoneyData.fromJSON(onlineMoneyData);

                    //Make sure a valid file path is available if game data JSON is null                   
                    if (_localData == null || !_localData.HasField(MoneyData.JSONName)
                        || _localData.GetField(MoneyData.JSONName) == null)
                    {
                        //we know that since the saveDataJSON is null that we've never saved it, so the first dir will fail
                        //we need to set a valid file path so we can save future changes
                        string persistentDataPath = PlayerPrefs.GetString(FILE_SAVE_PATH_PREF, Application.persistentDataPath);
                        // Reached when local data is null or lacks a money section. The stored
                        // path, or persistentDataPath when none is stored, is reused if writable;
                        // otherwise BestPath is tried. On success a default document replaces the
                        // local data, so the comparison below has a money section to read.
                        if (persistentDataPath != null && persistentDataPath != string.Empty && SaveUtility.IsDirectoryWritable(persistentDataPath))
                        {
                            PlayerPrefs.SetString(FILE_SAVE_PATH_PREF, persistentDataPath);
                            _localData = createNewGameData();
                        } else
                        {
                            string bestPath = SaveUtility.BestPath();
                            if (bestPath != null && bestPath != string.Empty && SaveUtility.IsDirectoryWritable(bestPath))
                            {
                                PlayerPrefs.SetString(FILE_SAVE_PATH_PREF, bestPath);
                                _localData = createNewGameData();
                            }
                            else if (_loadingManager.ErrorMessageBaseError == null)
                            {
                                // Reported only when no earlier error exists. If one does, the
                                // branch below returns without another broadcast and without
                                // handing any data to the loading manager.
                                _loadingManager.SetLoadingErrorMessage("Error 201: Unable to access local file to sync with cloud data, the local save file was not accessible (Permission Denied)", new Exception("SyncLocalWithCloudData() - method was able to load cloud data but local data was passed as null or does not have MoneyData field, this should not happen."));
                                _loadingManager.BroadCast(LoadingManager.LoadingState.FAILED_LOAD);
                                return;
                            }
                            else
                            {
                                return;
                            }
                        }
                    }

                    // Lifetime money decides which copy is newer. For example, online 1200 against
                    // local 800 loads the cloud document, while equal values such as 800 and 800
                    // keep the local one, so ties go to the device.
                    MoneyData localMoneyTemp = MoneyData.fromJSON(_localData.GetField(MoneyData.JSONName));
                    Debug.Log("All time money online: " + onlineMoneyDataCompleted.allTimeMoneyGained);
                    Debug.Log("All time money local:  " + localMoneyTemp.allTimeMoneyGained);
                    if (onlineMoneyDataCompleted.allTimeMoneyGained > localMoneyTemp.allTimeMoneyGained)
                    {
                        {
                            _loadingManager.BroadCast(LoadingManager.LoadingState.SYNCING_GAME_DATA);

                            Debug.Log("SyncLocalWithCloudData() - Online data is more up to date - overwriting");
                            // The new-format cloud document replaces the local data as a whole,
                            // and the local file is not rewritten at this point.
                            SendSaveDataToLoadingManager(_loadingManager, gamedataOnline, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
                        }
                    }
                    else
                    {
                        Debug.Log("SyncLocalWithCloudData() - Local data is most up to date");
                        SendSaveDataToLoadingManager(_loadingManager, _localData, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
                    }
                }, 
                (PlayFabError error) =>
                {
                    // A failed request falls back to local data and, for a new game, counts as
                    // having no cloud save.
                    Debug.Log("SaveDataManager.SyncLocalWithCloudData() - Could not load online player data");
                    Debug.Log(error.ErrorMessage);

                    if (newLocalGameCreated)
                        noCloudSaveFound = true;

                    SendSaveDataToLoadingManager(_loadingManager, _localData, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
                }
                );
        }
        catch (Exception ex1)
        {
            // A previously recorded error message is kept; only an otherwise unexplained exception
            // sets the generic one.
            if (_loadingManager.ErrorMessageBaseError == null)
            {
                _loadingManager.SetLoadingErrorMessage("Unknown error loading game. Failed on SyncLoadDataWithCloudData.", ex1);
                _loadingManager.BroadCast(LoadingManager.LoadingState.FAILED_LOAD);
                return;
            }              
        }
    }

    /// <summary>
    /// Fallback sync for cloud saves that are still stored in the old per-section format
    /// </summary>
    /// <param name="_loadingManager"></param>
    /// <param name="_localData"></param>
    /// <param name="businessOverseerDefs"></param>
    /// <param name="businessMetaDefs"></param>
    /// <param name="minionUpgradeDefs"></param>
    /// <param name="playfabPlayerID"></param>
    private static void tryOldDataSyncMethod(LoadingManager _loadingManager, JSONObject _localData, OverseerDefinition[][] businessOverseerDefs, BusinessMeta[] businessMetaDefs, MinionUpgradeDefinition[] minionUpgradeDefs, string playfabPlayerID)
    {
        // Old-format fallback. The separate MONEY_DATA record decides whether the cloud copy is
        // newer, using lifetimeMoneyGained rather than allTimeMoneyGained. When the cloud is
        // newer, its sections are fetched in three chained requests and merged into a copy of the
        // local document.
        try
        {
            List<string> sections = new List<string>() { OnlineSaveSections.MONEY_DATA.ToString() };

            PlayFabManager.Instance.GetUserData(
                sections,
                (GetUserDataResult result) => {
                    // A missing key, a null record or a money record without lifetimeMoneyGained
                    // all mean there is no usable old-format save, and local data is loaded as in
                    // the new-format path.
                    UserDataRecord dataRecord;
                    //Load our online money data
                    if (!result.Data.TryGetValue(OnlineSaveSections.MONEY_DATA.ToString(), out dataRecord))
                    {
                        Debug.Log("SyncLocalWithCloudData() - No online data available 1 - returning local data");
                        if (newLocalGameCreated)
                            noCloudSaveFound = true;

                        SendSaveDataToLoadingManager(_loadingManager, _localData, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
                        return;
                    }
                    if (dataRecord == null)
                    {
                        Debug.Log("SyncLocalWithCloudData() - No online data available 2 - returning local data");
                        if (newLocalGameCreated)
                            noCloudSaveFound = true;

                        SendSaveDataToLoadingManager(_loadingManager, _localData, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
                        return;
                    }

                    Debug.Log("SyncLocalWithCloudData() - data found in OLD format...");

                    // The old MONEY_DATA record holds only the money section, so it is parsed
                    // directly rather than looked up inside a full document.
                    JSONObject onlineMoneyData = new JSONObject(dataRecord.Value, -2, false, false);
                    if (onlineMoneyData == null || !onlineMoneyData.HasField("lifetimeMoneyGained"))
                    {
                        if (newLocalGameCreated)
                            noCloudSaveFound = true;

                        Debug.Log("SyncLocalWithCloudData() - No online data available 3 - returning local data");
                        SendSaveDataToLoadingManager(_loadingManager, _localData, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
                        return;
                    }
                    MoneyData onlineMoneyDataCompleted = MoneyData.fromJSON(onlineMoneyData);

                    //Make sure a valid file path is available if game data JSON is null
                    if (_localData == null || !_localData.HasField(MoneyData.JSONName)
                        || _localData.GetField(MoneyData.JSONName) == null)
                    {
                        //we know that since the saveDataJSON is null that we've never saved it, so the first dir will fail
                        //we need to set a valid file path so we can save future changes
                        string persistentDataPath = PlayerPrefs.GetString(FILE_SAVE_PATH_PREF, Application.persistentDataPath);
                        // Same directory choice and default-document replacement as in
                        // SyncLocalWithCloudData, with error 202 in place of 201.
                        if (persistentDataPath != null && persistentDataPath != string.Empty && SaveUtility.IsDirectoryWritable(persistentDataPath))
                        {
                            PlayerPrefs.SetString(FILE_SAVE_PATH_PREF, persistentDataPath);
                            _localData = createNewGameData();
                        }
                        else
                        {
                            string bestPath = SaveUtility.BestPath();
                            if (bestPath != null && bestPath != string.Empty && SaveUtility.IsDirectoryWritable(bestPath))
                            {
                                PlayerPrefs.SetString(FILE_SAVE_PATH_PREF, bestPath);
                                _localData = createNewGameData();
                            }
                            else if (_loadingManager.ErrorMessageBaseError == null)
                            {
                                _loadingManager.SetLoadingErrorMessage("Error 202: Unable to access local file to sync with cloud data, the local save file was not accessible (Permission Denied)", new Exception("SyncLocalWithCloudData() - method was able to load cloud data but local data was passed as null or does not have MoneyData field, this should not happen."));
                                _loadingManager.BroadCast(LoadingManager.LoadingState.FAILED_LOAD);
                                return;
                            }
                            else
                            {
                                return;
                            }
                        }
                    }                

                    MoneyData localMoneyTemp = MoneyData.fromJSON(_localData.GetField(MoneyData.JSONName));
                    // For example, online lifetimeMoneyGained of 5000 against a local 4000 starts
                    // the merge, while 4000 against 4000 keeps the local data.
                    if (onlineMoneyDataCompleted.lifetimeMoneyGained > localMoneyTemp.lifetimeMoneyGained)
                    {                      
                        _loadingManager.BroadCast(LoadingManager.LoadingState.SYNCING_GAME_DATA);
                        // The merge works on a copy, so if any of the three requests that follow
                        // fails, the untouched local document can still be loaded as
                        // localDataSAFE.
                        JSONObject fulldata = _localData.Copy();
                        LoadRegionData(fulldata, _loadingManager, _localData, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
                    }
                    else
                    {
                        Debug.Log("SyncLocalWithCloudData() - Local data is most up to date");
                        SendSaveDataToLoadingManager(_loadingManager, _localData, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
                    }
                },
                (PlayFabError error) =>
                {
                    Debug.Log("SaveDataManager.SyncLocalWithCloudData() - Could not load player data");
                    Debug.Log(error.ErrorMessage);
                    // Unlike the new-format error handler, this one does not set noCloudSaveFound,
                    // so for a new game this failure does not trigger the first-time upload.
                    SendSaveDataToLoadingManager(_loadingManager, _localData, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
                }
            );
        }
        catch (Exception ex1)
        {
            if (_loadingManager.ErrorMessageBaseError == null)
            {
                _loadingManager.SetLoadingErrorMessage("Unknown error loading game. Failed on TryOldDataSyncMethod when trying to recover previously saved game data.", ex1);
                _loadingManager.BroadCast(LoadingManager.LoadingState.FAILED_LOAD);
                return;
            }
        }
    }
    
    /// <summary>
    /// Load region data so we can perform diff check
    /// </summary>
    /// <param name="updatedData"></param>
    /// <param name="_loadingManager"></param>
    /// <param name="localDataSAFE"></param>
    /// <param name="businessOverseerDefs"></param>
    /// <param name="businessMetaDefs"></param>
    /// <param name="minionUpgradeDefs"></param>
    /// <param name="playfabPlayerID"></param>
    private static void LoadRegionData(JSONObject updatedData, LoadingManager _loadingManager, JSONObject localDataSAFE, OverseerDefinition[][] businessOverseerDefs, BusinessMeta[] businessMetaDefs, MinionUpgradeDefinition[] minionUpgradeDefs, string playfabPlayerID)
    {       
        // First merge step. The old REGION_DATA_n records overwrite the matching region sections
        // of updatedData, then control passes to LoadOverseerData. A failed request abandons the
        // merge and loads localDataSAFE.
        _loadingManager.BroadCast(LoadingManager.LoadingState.SYNCING_TOWER_DATA);
        Debug.Log("Syncing Region Data...");

        // Old region records use underscore-suffixed keys REGION_DATA_1 to REGION_DATA_6, which
        // are named differently from the local region fields.
        List<string> sections = new List<string>() { OnlineSaveSections.REGION_DATA.ToString() + "_1",
            OnlineSaveSections.REGION_DATA.ToString() + "_2",
            OnlineSaveSections.REGION_DATA.ToString() + "_3",
            OnlineSaveSections.REGION_DATA.ToString() + "_4",
            OnlineSaveSections.REGION_DATA.ToString() + "_5",
            OnlineSaveSections.REGION_DATA.ToString() + "_6"};
      
        PlayFabManager.Instance.GetUserData(sections,(GetUserDataResult rslt) => {
            // Entries are routed by their own key names, not by the order in which they were
            // requested.
            foreach (KeyValuePair<string, UserDataRecord> entry in rslt.Data)
            {
                if (entry.Key.Contains(OnlineSaveSections.REGION_DATA.ToString()))
                {
                    // The section number is the key's last character, so REGION_DATA_3 becomes
                    // RegionData.JSONName + "3". Only single-digit suffixes map this way, and the
                    // six keys requested here have them. A field is replaced only if it already
                    // exists in updatedData, so an unexpected number adds nothing.
                    if (updatedData.HasField(RegionData.JSONName + entry.Key.Substring(entry.Key.Length - 1, 1)))
                        updatedData.SetField(RegionData.JSONName + entry.Key.Substring(entry.Key.Length - 1, 1), new JSONObject(entry.Value.Value, -2, false, false));
                }
                else
                    Debug.Log("Unrecognized data key: " + entry.Key);
            }
            // The next step is started only from the success callback, so the three merge requests
            // run one after another.
            LoadOverseerData(updatedData, _loadingManager, localDataSAFE, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
        },
        (PlayFabError err) => {
            Debug.Log("LoadRegionData() failed to retrieve online save sections");
            Debug.Log(err.ErrorMessage);
            SendSaveDataToLoadingManager(_loadingManager, localDataSAFE, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
        });
    }

    private static void LoadOverseerData(JSONObject updatedData, LoadingManager _loadingManager, JSONObject localDataSAFE, OverseerDefinition[][] businessOverseerDefs, BusinessMeta[] businessMetaDefs, MinionUpgradeDefinition[] minionUpgradeDefs, string playfabPlayerID)
    {
        // Second merge step, with the same pattern for the ten OVERSEER_DATA_n records. They are
        // numbered 0 to 9 like the local overseer keys, and success continues to
        // LoadOtherGameData.
        _loadingManager.BroadCast(LoadingManager.LoadingState.SYNCING_GAME_DATA);
        Debug.Log("Syncing Overseer Data...");
        List<string> sections = new List<string>() { OnlineSaveSections.OVERSEER_DATA.ToString() + "_0",
            OnlineSaveSections.OVERSEER_DATA.ToString() + "_1",
            OnlineSaveSections.OVERSEER_DATA.ToString() + "_2",
            OnlineSaveSections.OVERSEER_DATA.ToString() + "_3",
            OnlineSaveSections.OVERSEER_DATA.ToString() + "_4",
            OnlineSaveSections.OVERSEER_DATA.ToString() + "_5",
            OnlineSaveSections.OVERSEER_DATA.ToString() + "_6",
            OnlineSaveSections.OVERSEER_DATA.ToString() + "_7",
            OnlineSaveSections.OVERSEER_DATA.ToString() + "_8",
            OnlineSaveSections.OVERSEER_DATA.ToString() + "_9"};
        PlayFabManager.Instance.GetUserData(sections, (GetUserDataResult rslt) => {
            foreach (KeyValuePair<string, UserDataRecord> entry in rslt.Data)
            {
                if (entry.Key.Contains(OnlineSaveSections.OVERSEER_DATA.ToString()))
                {
                    // For example, key OVERSEER_DATA_7 yields the suffix "7" and replaces the
                    // field OverseerData.JSONName + "7".
                    if (updatedData.HasField(OverseerData.JSONName + entry.Key.Substring(entry.Key.Length - 1, 1)))
                        updatedData.SetField(OverseerData.JSONName + entry.Key.Substring(entry.Key.Length - 1, 1), new JSONObject(entry.Value.Value, -2, false, false));
                }
                else
                    Debug.Log("LoadOverseerData - Unrecognized data key: " + entry.Key);
            }
            LoadOtherGameData(updatedData, _loadingManager, localDataSAFE, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
        },
        (PlayFabError err) => {
            Debug.Log("LoadOverseerData() failed to retrieve online save sections");
            Debug.Log(err.ErrorMessage);
            SendSaveDataToLoadingManager(_loadingManager, localDataSAFE, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
        });
    }

    /// <summary>
    /// Final merge step. Nine fixed record keys are each mapped to their local section name, and a
    /// section is replaced only when updatedData already has that field. On success the merged
    /// document is written locally and loaded; on failure the partial merge is dropped and
    /// localDataSAFE is loaded.
    /// </summary>
    private static void LoadOtherGameData(JSONObject updatedData, LoadingManager _loadingManager, JSONObject localDataSAFE, OverseerDefinition[][] businessOverseerDefs, BusinessMeta[] businessMetaDefs, MinionUpgradeDefinition[] minionUpgradeDefs, string playfabPlayerID)
    {
        _loadingManager.BroadCast(LoadingManager.LoadingState.SYNCING_OTHER_DATA);
        Debug.Log("Syncing Other Game Data...");
        List<string> sections = new List<string>() { OnlineSaveSections.ADBOOST_DATA.ToString(),
            OnlineSaveSections.ALCHEMY_DATA.ToString(),
            OnlineSaveSections.GAME_DATA.ToString(),
            OnlineSaveSections.MINION_DATA.ToString(),
             OnlineSaveSections.MINION_UPGRADE_DATA.ToString(),
            OnlineSaveSections.MONEY_DATA.ToString(),
            OnlineSaveSections.NECROMANCY_DATA.ToString(),
            OnlineSaveSections.STORE_DATA.ToString(),
            OnlineSaveSections.TUTORIAL_DATA.ToString()};

        PlayFabManager.Instance.GetUserData(sections, (GetUserDataResult rslt) =>
        {
            foreach (KeyValuePair<string, UserDataRecord> entry in rslt.Data)
            {
                // Each record is matched by exact key name, and a record not covered by this
                // else-if chain is only logged.
                if (entry.Key == OnlineSaveSections.ADBOOST_DATA.ToString())
                {
                    if (updatedData.HasField(AdBoostData.JSONName))
                        updatedData.SetField(AdBoostData.JSONName, new JSONObject(entry.Value.Value, -2, false, false));
                }
                else if (entry.Key == OnlineSaveSections.ALCHEMY_DATA.ToString())
                {
                    if (updatedData.HasField(AlchemyData.JSONName))
                        updatedData.SetField(AlchemyData.JSONName, new JSONObject(entry.Value.Value, -2, false, false));
                }
                else if (entry.Key == OnlineSaveSections.GAME_DATA.ToString())
                {
                    if (updatedData.HasField(GameData.JSONName))
                        updatedData.SetField(GameData.JSONName, new JSONObject(entry.Value.Value, -2, false, false));
                }
                else if (entry.Key == OnlineSaveSections.MINION_DATA.ToString())
                {
                    if (updatedData.HasField(MinionData.JSONName))
                        updatedData.SetField(MinionData.JSONName, new JSONObject(entry.Value.Value, -2, false, false));
                }
                else if (entry.Key == OnlineSaveSections.MINION_UPGRADE_DATA.ToString())
                {
                    if (updatedData.HasField(MinionUpgradeData.JSONName))
                        updatedData.SetField(MinionUpgradeData.JSONName, new JSONObject(entry.Value.Value, -2, false, false));
                }
                else if (entry.Key == OnlineSaveSections.MONEY_DATA.ToString())
                {
                    if (updatedData.HasField(MoneyData.JSONName))
                        updatedData.SetField(MoneyData.JSONName, new JSONObject(entry.Value.Value, -2, false, false));
                }
                else if (entry.Key == OnlineSaveSections.NECROMANCY_DATA.ToString())
                {
                    if (updatedData.HasField(NecromancyData.JSONName))
                        updatedData.SetField(NecromancyData.JSONName, new JSONObject(entry.Value.Value, -2, false, false));
                }
                else if (entry.Key == OnlineSaveSections.STORE_DATA.ToString())
                {
                    if (updatedData.HasField(StoreData.JSONName))
                        updatedData.SetField(StoreData.JSONName, new JSONObject(entry.Value.Value, -2, false, false));
                }
                else if (entry.Key == OnlineSaveSections.TUTORIAL_DATA.ToString())
                {
                    if (updatedData.HasField(TutorialData.JSONName))
                        updatedData.SetField(TutorialData.JSONName, new JSONObject(entry.Value.Value, -2, false, false));
                }
                else
                    Debug.Log("LoadOtherGameData - Unrecognized data key: " + entry.Key);
            }
            // The merged document is written back to the stored save directory before loading, and
            // the write result is not checked.
            SaveJSONToLocalFile(updatedData, PlayerPrefs.GetString(FILE_SAVE_PATH_PREF));
            SendSaveDataToLoadingManager(_loadingManager, updatedData, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
        },
        (PlayFabError err) => {
            Debug.Log("LoadOtherGameData() failed to retrieve online save sections");
            Debug.Log(err.ErrorMessage);
            SendSaveDataToLoadingManager(_loadingManager, localDataSAFE, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs, playfabPlayerID);
        });
    }

    #endregion

    /// <summary>
    /// Final leg of the load/sync process, sends the loading manager reference the loaded / synced savedata.
    /// Also does final first time check to see if local data save should be performed.
    /// </summary>
    /// <param name="_loadingManager"></param>
    /// <param name="_saveDataJSON"></param>
    /// <param name="businessOverseerDefs"></param>
    /// <param name="businessMetaDefs"></param>
    /// <param name="minionUpgradeDefs"></param>
    /// <param name="playfabPlayerID"></param>
    private static void SendSaveDataToLoadingManager(LoadingManager _loadingManager, JSONObject _saveDataJSON, OverseerDefinition[][] businessOverseerDefs, BusinessMeta[] businessMetaDefs, MinionUpgradeDefinition[] minionUpgradeDefs, string playfabPlayerID)
    {
        // Converts the chosen document to SaveData before anything else, so a document that cannot
        // be converted throws here, before any upload or hand-off.
        SaveData completedData = JSONToSaveData(_saveDataJSON, businessOverseerDefs, businessMetaDefs, minionUpgradeDefs);
        //save first time load to PlayFab
        if (newLocalGameCreated && noCloudSaveFound && playfabPlayerID != null && Application.internetReachability != NetworkReachability.NotReachable)
        {
            // First-time upload. A newly created local game that found no usable cloud save is
            // saved locally and to PlayFab, provided there is a player ID and the network is
            // reachable. Both flags are then cleared so this branch runs once per load.
            _loadingManager.BroadCast(LoadingManager.LoadingState.CREATING_PROFILE);

            // Save rewrites the local file and, through SaveOnline or a fresh login, creates the
            // FULL_GAME_DATA record for this account.
            Save(completedData);            
            newLocalGameCreated = false;
            noCloudSaveFound = false;
        }
        // The data is handed over in every case, whether or not the upload branch above ran.
        _loadingManager.HandleSaveDataLoad(completedData, playfabPlayerID);
    }
}
