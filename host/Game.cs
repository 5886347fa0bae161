// The host's scene: builds the objects Unity's scene held, joins them as the inspector did, loads
// GameContent.json into them, runs frames and carries out the player's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Stands in for the scene: Build creates and joins every object and component, and Execute turns
/// one text command into taps, key presses or frames; the public fields are what later commands and
/// Program use.
/// </summary>
public class Game
{
    /// <summary>
    /// Length of one frame in seconds for every Engine.Run and Engine.Frame call here, so a tap,
    /// back or resume moves the game on by one such frame.
    /// </summary>
    public const float FRAME_TIME = 0.1f;

    public GameManager gameManager;
    public LoadingManager loadingManager;
    public UIManager ui;
    /// <summary>
    /// Set once, in Execute, after the game asks to quit; Program stops reading commands as soon as
    /// it is true.
    /// </summary>
    public bool Ended;

    /// <summary>
    /// Components registered by Shared, keyed by their exact type; Fill puts the stored one into
    /// any empty public field of that same declared type.
    /// </summary>
    Dictionary<Type, Component> singletons = new Dictionary<Type, Component>();
    /// <summary>
    /// Inactive parent of every prefab template, so templates are never active in hierarchy and
    /// Shown never lists or taps them.
    /// </summary>
    GameObject prefabRoot;

    // Where a field's object sits under another field's object, as the scene nested them
    static Dictionary<string, string> parents = new Dictionary<string, string> {
        { "BusinessUIElement.ownBusinessName", "ownBusinessElement" }, { "BusinessUIElement.ownBusinessFor", "ownBusinessElement" },
        { "BusinessUIElement.ownBusinessButton", "ownBusinessElement" }, { "BusinessUIElement.ownBusinessMoneyImage", "ownBusinessElement" },
        { "BusinessUIElement.currentLevelText", "businessUIElement" }, { "BusinessUIElement.InvestButton", "businessUIElement" },
        { "BusinessUIElement.InvestCostText", "businessUIElement" }, { "BusinessUIElement.InvestScaleText", "businessUIElement" },
        { "BusinessUIElement.InvestBuyMultiplier", "businessUIElement" }, { "BusinessUIElement.revenueMoneyText", "businessUIElement" },
        { "BusinessUIElement.timeLeftText", "businessUIElement" },
        { "AlchemyScreen.chest1", "chestContainer" }, { "AlchemyScreen.chest2", "chestContainer" }, { "AlchemyScreen.chest3", "chestContainer" },
        { "OutOfItemScreen.navigateButtonText", "navigateButton" }, { "OutOfItemScreen.cancelButtonText", "cancelButton" },
        { "PlayMenuButtonUI.notificationImage", "button" },
    };

    /// <summary>
    /// Global settings are set before Build so the components built there see this folder and this
    /// reachability; offline maps to NotReachable, otherwise a local-area connection. One second of
    /// frames is run before the game is handed back.
    /// </summary>
    public static Game Start(string dataDir, bool offline)
    {
        // Creating a folder that already exists does nothing, so a data folder can be reused.
        Directory.CreateDirectory(dataDir);
        Engine.Reset();
        Application.persistentDataPath = dataDir;
        Application.internetReachability = offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        // Keeps the PlayFab client's stored files in a subfolder of the same data folder.
        PlayFab.PlayFabSettings.StoreFolder = Path.Combine(dataDir, "playfab");

        Game game = new Game();
        // The content file is read from beside the running program, not from the data folder.
        game.Build(Path.Combine(AppContext.BaseDirectory, "GameContent.json"));
        Engine.Run(1f, FRAME_TIME);
        return game;
    }

    /// <summary>
    /// Both roots are built inactive and switched on only at the end, after Fill and LoadContent
    /// have set every field, so no component turns active with empty references; the game root is
    /// activated before the loading root.
    /// </summary>
    void Build(string contentFile)
    {
        prefabRoot = new GameObject("Prefabs");
        prefabRoot.SetActive(false);

        GameObject loadingRoot = new GameObject("LoadingManager");
        loadingRoot.SetActive(false);
        loadingManager = Shared<LoadingManager>(loadingRoot);
        Shared<PlayFabManager>(loadingRoot);
        Shared<Purchaser>(loadingRoot);
        Shared<GameDefinitions>(loadingRoot);
        // Shown later finds this screen through LoadingManager.loadingScreen, which Fill sets from
        // this shared instance.
        Shared<LoadingScreen>(Child(loadingRoot, "LoadingScreen"));

        GameObject gameRoot = new GameObject("GameManager");
        gameRoot.SetActive(false);
        gameManager = Shared<GameManager>(gameRoot);
        Shared<MessagingManager>(gameRoot);
        Shared<AudioManager>(gameRoot);
        Shared<TutorialManager>(gameRoot);
        Shared<NotificationsManager>(gameRoot);
        GameObject uiRoot = Child(gameRoot, "UI");
        ui = Shared<UIManager>(uiRoot);

        // Objects the scene held outside their users' own children
        gameManager.particles = Enumerable.Range(0, 4).Select(i => Add<ParticleSystem>(Child(gameRoot, "particle" + i)).gameObject).ToArray();
        // Filled at once, before the general pass, because backgroundPanel must exist for the next
        // lines; the later pass skips the fields set here.
        GrimReaperAnimationScreen grimAnimation = Shared<GrimReaperAnimationScreen>(Child(uiRoot, "grimReaperAnimation"));
        Fill(grimAnimation);
        // Fill makes no arrays, so the twelve lazer children are created and assigned by hand.
        grimAnimation.lazers = Enumerable.Range(0, 12).Select(i => Add<LazerUIElement>(Child(grimAnimation.gameObject, "lazer" + i))).ToArray();
        Animator fade = grimAnimation.backgroundPanel.GetComponent<Animator>();
        Add<GrimReaperAnimBgPanel>(grimAnimation.backgroundPanel);
        // Within the Fade clip, FireLazers at 0.5 comes before DoReset at 0.6.
        fade.AddEvent("Fade", "FireLazers", 0.5f);
        fade.AddEvent("Fade", "DoReset", 0.6f);
        fade.AddEvent("FadeToClear", "FadeComplete", 0.5f);

        // Prefabs
        PlayScreen play = Shared<PlayScreen>(Child(uiRoot, "playWindow"));
        // Each prefab is built under prefabRoot and filled on creation, so only types already
        // registered with Shared are linked; its other component fields get new children of the
        // prefab.
        play.businessUIElementPrefab = Prefab<BusinessUIElement>("BusinessUIElement").gameObject;
        Shared<OverseerScreen>(Child(uiRoot, "overseerWindow")).managerUIElementPrefab = Prefab<OverseerUIElement>("OverseerUIElement").gameObject;
        Shared<MinionScreen>(Child(uiRoot, "minionsWindow")).upgradeUIElementPrefab = Prefab<MinionUpgradeUIElement>("MinionUpgradeUIElement").gameObject;
        // The chained assignment stores the prefab on the travel screen and keeps it here so a
        // Text can be added to it.
        Button regionEntry = Shared<TravelScreen>(Child(uiRoot, "travelScreen")).regionEntryPrefab = Prefab<Button>("RegionEntry");
        Add<Text>(regionEntry.gameObject);
        StoreScreen store = Shared<StoreScreen>(Child(uiRoot, "storeWindow"));
        IAPSoulGemScreen iapShop = Shared<IAPSoulGemScreen>(Child(store.gameObject, "iapSoulGems"));
        iapShop.listingPrefab = Prefab<IAPListingUIElement>("IAPListing");
        iapShop.startBoostPrefab = Prefab<IAPListingStartBoost>("IAPListingStartBoost");
        iapShop.alchemyUpgradePrefab = Prefab<IAPListingAlchemyRoomUpgrade>("IAPListingAlchemyRoomUpgrade");
        AlchemyScreen alchemy = Shared<AlchemyScreen>(Child(uiRoot, "alchemyScreen"));
        AlchemyRecipeSubscreen recipeScreen = Shared<AlchemyRecipeSubscreen>(Child(alchemy.gameObject, "recipeScreen"));
        recipeScreen.recipeUIPrefab = Prefab<AlchemyRecipeUIElement>("AlchemyRecipe");
        recipeScreen.gameObject.SetActive(false); // the scene held the recipe list closed; the recipe button opens it
        NecromancyAreaUI necromancy = Shared<NecromancyAreaUI>(Child(play.gameObject, "necromanyAreaUI"));
        necromancy.monteyUIPrefab = Prefab<MonteyCharacterUI>("Montey");
        // Each necromancy lazer calls SpawnEnemy from its FireLazer clip; the separate Montey
        // lazer calls SpawnMontey.
        necromancy.lazers = Enumerable.Range(0, 12).Select(i => Lazer(necromancy.gameObject, "lazer" + i, "SpawnEnemy")).ToArray();
        necromancy.monetyLazer = Lazer(necromancy.gameObject, "monteyLazer", "SpawnMontey");
        // The enemy prefab also goes to LoadContent, which puts it into every asset field of type
        // EnemyUI left empty.
        EnemyUI enemy = Prefab<EnemyUI>("Enemy");
        Wire(Add<Button>(enemy.gameObject), enemy, "Despawn");
        enemy.GetComponent<Animator>().AddEvent("EnemyDestroyed", "Deactivate", 0.5f);

        // Runs after every Shared call, so each manager type is in singletons when fields are
        // matched; filling a component earlier would give it a new child of that type instead of
        // the shared one.
        foreach (Component c in singletons.Values.ToList()) { Fill(c); }

        // characterUIElement and the chests exist only once the pass above has created them.
        play.characterUIElement.characterModel.GetComponent<Animator>().AddEvent("Spellcast", "SpellcastAnimationComplete", 0.5f);
        foreach (AlchemyChestUI chest in new[] { alchemy.chest1, alchemy.chest2, alchemy.chest3 })
        {
            Wire(Add<Button>(chest.gameObject), chest, "OpenChest");
            chest.GetComponent<Animator>().AddEvent("Open", "ChestOpenAnimationComplete", 0.5f);
            chest.GetComponent<Animator>().AddEvent("FadeAway", "FadedAway", 0.5f);
        }
        // Wired after the fill pass since the buttons it uses are fields that pass created.
        WireInspectorButtons(play, alchemy, store);

        // Content is loaded last because its components section finds targets by walking the
        // finished tree.
        LoadContent(contentFile, enemy);

        gameRoot.SetActive(true);
        loadingRoot.SetActive(true);
    }

    // The buttons' On Click () lists that the inspector held
    void WireInspectorButtons(PlayScreen play, AlchemyScreen alchemy, StoreScreen store)
    {
        // Wire adds persistent listeners, the kind the inspector stores, which RemoveAllListeners
        // in the game's own code leaves in place.
        Wire(play.multipleBuyButton, play, "ChangeBuyMultiplier");
        Wire(play.SettingsButton, ui.settingsScreen, "ShowScreen");
        Wire(play.AlchemyButton, alchemy, "ShowScreen");
        Wire(play.TravelButton, ui.travelScreen, "ShowScreen");
        Wire(play.overseerButton.button, ui.overseerWindow, "ShowScreen");
        Wire(play.soulgemShopButton.button, store, "ShowScreen");
        Wire(play.minionButton.button, ui.minionsWindow, "ShowScreen");
        Wire(play.adboostButton.button, ui.adBoostScreen, "ShowScreen");
        foreach (PlayMenuButtonUI menuButton in new[] { play.overseerButton, play.soulgemShopButton, play.minionButton, play.adboostButton })
        {
            // A "!" text on each notification image makes it appear in the screen listing whenever
            // its object is active.
            Add<Text>(menuButton.notificationImage.gameObject).text = "!";
        }

        Wire(ui.minionsWindow.minionResetButton, ui.minionsWindow, "ShowGrimReaperScreen");
        // AddButton makes a new child button, so the grim reaper confirm and cancel buttons exist
        // only through these calls.
        Wire(AddButton(ui.minionsWindow.grimReaperScreen, "confirmButton"), ui.minionsWindow.grimReaperScreen, "ConfirmReset");
        Wire(AddButton(ui.minionsWindow.grimReaperScreen, "cancelButton"), ui.minionsWindow.grimReaperScreen, "CancelReset");
        Wire(ui.overseerWindow.buyAllButton, ui.overseerWindow, "BuyAllOverseers");

        Wire(alchemy.homeButton, alchemy, "HideScreen");
        Wire(alchemy.roomUpgradeButton, alchemy.upgradeScreen, "ShowScreen");
        Wire(AddButton(alchemy, "recipeButton"), alchemy, "ShowRecipeSubscreen");
        Wire(AddButton(alchemy.rewardContainer, "claimButton"), alchemy, "ClaimCurrentRewards");
        Wire(AddButton(alchemy, "rushDeliverySoulGemsButton"), alchemy, "BuyRushDeliverySoulGems");
        Wire(AddButton(alchemy, "rushDeliveryButton"), alchemy, "BuyRushDeliveryIAP");
        // The potion buttons get a Button on their existing objects rather than a new child.
        Wire(Add<Button>(alchemy.profitButton.gameObject), alchemy, "UseAlchemyProfitPotion");
        Wire(Add<Button>(alchemy.speedButton.gameObject), alchemy, "UseAlchemySpeedPotion");
        Wire(Add<Button>(alchemy.necromancyBoostButton.gameObject), alchemy, "UseAlchemyNecromancyPotion");
        Wire(Add<Button>(alchemy.instaMinionButton.gameObject), alchemy, "UseAlchemyInstantMinionPotion");
        Wire(Add<Button>(alchemy.instaProfitButton.gameObject), alchemy, "UseAlchemyInstantProfitPotion");
        Wire(AddButton(store, "soulGemsButton"), store.iapSoulGems, "ShowScreen");

        Wire(ui.adBoostScreen.watchAdButton, ui.adBoostScreen, "WatchAd");
        Wire(AddButton(ui.adBoostScreen.adFailedUI, "closeButton"), ui.adBoostScreen.adFailedUI, "CloseButton");

        SettingsScreen settings = ui.settingsScreen;
        Wire(Add<Button>(settings.audioButtonImage.gameObject), gameManager.audioManager, "Mute");
        Wire(settings.notificationButton, settings, "ChangeNotificationPref");
        Wire(AddButton(settings, "rateButton"), settings, "RateGame");
        Wire(AddButton(settings, "contactButton"), settings, "ShowContactUsWindow");
        Wire(AddButton(settings, "statsButton"), settings, "ShowLifetimeStatsWindow");
        Wire(AddButton(settings, "restoreButton"), settings, "ManualDataSync");
        Wire(AddButton(settings, "socialButton"), ui.connectSocialScreen, "ShowScreen");

        Wire(ui.dialogScreen.continueButton, ui.dialogScreen, "DialogContinue");
        Wire(AddButton(ui.exitScreen, "saveExitButton"), ui.exitScreen, "ExitGame");
        Wire(AddButton(ui.ratingScreen, "rateButton"), gameManager, "LaunchRateGame");
        Wire(AddButton(ui.offlineWindow, "okButton"), ui.offlineWindow, "ShowStartUpScreen");

        // Every other window closes with its close button
        foreach (Screen screen in AllObjects().Select(o => o.GetComponent<Screen>()).Where(c => c as object != null).ToList())
        {
            // The screens were collected with ToList before this loop adds closeButton children,
            // so the lazy walk in AllObjects ends before the tree changes; these four screen types
            // get no close button.
            if (!(screen is PlayScreen) && !(screen is OfflineScreen) && !(screen is DialogScreen) && !(screen is GrimReaperAnimationScreen))
            {
                Wire(AddButton(screen, "closeButton"), screen, "HideScreen");
            }
        }
    }

    /// <summary>
    /// Unlike Shared, the component is not registered, so Fill never hands it to other fields.
    /// </summary>
    static T Add<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }

    // A component that the other components' fields of its type point at
    T Shared<T>(GameObject go) where T : Component
    {
        T component = go.AddComponent<T>();
        // Reassigning the key means the latest component of a type is the one Fill hands out.
        singletons[typeof(T)] = component;
        return component;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the child's local position and scale as they are instead of
        // adjusting them for the parent.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    T Prefab<T>(string name) where T : Component
    {
        // Filled on creation, so the prefab's fields are complete when its owner stores it.
        T component = Child(prefabRoot, name).AddComponent<T>();
        Fill(component);
        return component;
    }

    GameObject Lazer(GameObject parent, string name, string spawnMethod)
    {
        GameObject lazer = Child(parent, name);
        Add<LazerUIElement>(lazer);
        // The named method is called from the lazer's FireLazer clip at 0.3.
        lazer.GetComponent<Animator>().AddEvent("FireLazer", spawnMethod, 0.3f);
        return lazer;
    }

    Button AddButton(Component owner, string name)
    {
        // The child is named after the argument, which becomes the last segment of its path for
        // tap.
        return Child(owner.gameObject, name).AddComponent<Button>();
    }

    static void Wire(Button button, Component target, string method)
    {
        // CreateDelegate binds the instance method of that name on target and throws if none fits
        // UnityAction's no-argument void signature.
        button.onClick.AddPersistentListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, method));
    }

    // Sets each reference the inspector held: the shared managers, the child objects of a component's own fields, blank art
    void Fill(Component component)
    {
        // Fields named in parents sort after the rest (false before true, stable order), so a
        // parent field such as ownBusinessElement is set before ownBusinessName needs it.
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).OrderBy(f => parents.ContainsKey(component.GetType().Name + "." + f.Name)))
        {
            Type type = field.FieldType;
            // Compared as object so the test is a plain reference check, not UnityEngine.Object's
            // overloaded ==; fields already set, by hand or by an earlier Fill, are kept.
            if (field.GetValue(component) as object != null) { continue; }
            // Only an exact type match takes a shared component; a field of a base type does not.
            if (singletons.TryGetValue(type, out Component shared))
            {
                field.SetValue(component, shared);
            }
            else if (Blank(type) is object blank)
            {
                // Art fields get new empty instances so code reading them finds an object.
                field.SetValue(component, blank);
            }
            else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                // By default the child goes under the component's own object; the parents table
                // moves it under another field's object.
                GameObject parent = component.gameObject;
                if (parents.TryGetValue(component.GetType().Name + "." + field.Name, out string parentField))
                {
                    object parentObject = component.GetType().GetField(parentField).GetValue(component);
                    // The parent field may hold a GameObject or a component, whose object is then
                    // used.
                    parent = parentObject as GameObject ?? ((Component)parentObject).gameObject;
                }
                // The child takes the field's name, which is what its path shows.
                GameObject go = Child(parent, field.Name);
                if (type == typeof(GameObject))
                {
                    field.SetValue(component, go);
                }
                else
                {
                    // Abstract types were excluded above since they can't be added; the new
                    // component is filled in turn, so nested fields are built depth first.
                    Component child = go.AddComponent(type);
                    field.SetValue(component, child);
                    Fill(child);
                }
            }
        }
    }

    static object Blank(Type type)
    {
        // Every call returns new objects, never a shared one.
        if (type == typeof(Sprite)) { return new Sprite(); }
        if (type == typeof(Sprite[])) { return new Sprite[] { new Sprite() }; }
        if (type == typeof(AudioClip)) { return new AudioClip(); }
        if (type == typeof(Material)) { return new Material(); }
        // Null sends Fill on to its other branches and leaves an asset field empty.
        return null;
    }

    // GameContent.json: the assets (ScriptableObjects) and the components' inspector values
    void LoadContent(string contentFile, EnemyUI enemyPrefab)
    {
        using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(contentFile));
        // Assets are made in a first pass and filled in a second, so one asset can name another
        // wherever either sits in the file.
        Dictionary<string, ScriptableObject> assets = new Dictionary<string, ScriptableObject>();
        JsonElement assetsJson = doc.RootElement.GetProperty("assets");
        foreach (JsonProperty asset in assetsJson.EnumerateObject())
        {
            // The type name is looked up in GameManager's assembly.
            Type type = typeof(GameManager).Assembly.GetType(asset.Value.GetProperty("type").GetString());
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type);
            so.name = asset.Name;
            assets[asset.Name] = so;
        }
        foreach (JsonProperty asset in assetsJson.EnumerateObject())
        {
            ScriptableObject so = assets[asset.Name];
            SetFields(so, asset.Value, assets);
            foreach (FieldInfo field in so.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Public fields still null after reading get the enemy prefab if they hold an
                // EnemyUI, otherwise a Blank value, which stays null for types Blank doesn't know.
                if (field.GetValue(so) == null) { field.SetValue(so, field.FieldType == typeof(EnemyUI) ? enemyPrefab : Blank(field.FieldType)); }
            }
        }
        foreach (JsonProperty section in doc.RootElement.GetProperty("components").EnumerateObject())
        {
            // A section is named "Type" or "Type.field"; for "PlayScreen.characterUIElement" the
            // first PlayScreen found is taken, then its characterUIElement, and the values go into
            // that object.
            string[] names = section.Name.Split('.');
            Type type = typeof(GameManager).Assembly.GetType(names[0]);
            // First takes the earliest match in tree order and throws if no object has the
            // component.
            object target = AllObjects().Select(o => o.GetComponent(type)).First(c => c as object != null);
            if (names.Length > 1) { target = target.GetType().GetField(names[1]).GetValue(target); }
            SetFields(target, section.Value, assets);
        }
    }

    static void SetFields(object target, JsonElement json, Dictionary<string, ScriptableObject> assets)
    {
        foreach (JsonProperty property in json.EnumerateObject())
        {
            // "type" names an asset's class, not a field.
            if (property.Name == "type") { continue; }
            FieldInfo field = target.GetType().GetField(property.Name, BindingFlags.Public | BindingFlags.Instance);
            // Every other key must name a public instance field; Value converts the JSON to its
            // type.
            field.SetValue(target, Value(property.Value, field.FieldType, assets));
        }
    }

    /// <summary>
    /// Checked in order: an asset type looks up an asset by name, an enum parses its name, an array
    /// converts each item, a JSON object becomes a new instance filled field by field, and anything
    /// else goes to the JSON serializer. Structs work too, as SetFields writes into the boxed copy
    /// that is returned.
    /// </summary>
    static object Value(JsonElement json, Type type, Dictionary<string, ScriptableObject> assets)
    {
        // An asset name not in the file throws.
        if (typeof(ScriptableObject).IsAssignableFrom(type)) { return assets[json.GetString()]; }
        if (type.IsEnum) { return Enum.Parse(type, json.GetString()); }
        if (type.IsArray)
        {
            JsonElement[] items = json.EnumerateArray().ToArray();
            Array array = Array.CreateInstance(type.GetElementType(), items.Length);
            for (int i = 0; i < items.Length; i++) { array.SetValue(Value(items[i], type.GetElementType(), assets), i); }
            return array;
        }
        if (json.ValueKind == JsonValueKind.Object)
        {
            object value = Activator.CreateInstance(type);
            SetFields(value, json, assets);
            return value;
        }
        return json.Deserialize(type);
    }

    // Every live object, parents before their children
    static IEnumerable<GameObject> AllObjects()
    {
        // Roots are pushed in reverse so the first root is popped first.
        Stack<Transform> stack = new Stack<Transform>(Engine.Roots.Select(r => r.transform).Reverse());
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            yield return t.gameObject;
            // Children go in last to first so child 0 pops next: roots A and B, with A holding a0
            // and a1, come out A, a0, a1, B. Inactive objects are included.
            for (int i = t.childCount - 1; i >= 0; i--) { stack.Push(t.GetChild(i)); }
        }
    }

    // What the player sees and can tap: while the loading screen is shown it covers the whole game
    IEnumerable<GameObject> Shown()
    {
        Transform loading = loadingManager.loadingScreen.transform;
        // While the loading screen is active only objects under it count; otherwise every object
        // active in hierarchy does.
        return AllObjects().Where(o => o.activeInHierarchy && (!loading.gameObject.activeInHierarchy || Under(o.transform, loading)));
    }

    static bool Under(Transform t, Transform root)
    {
        // The root counts as under itself.
        for (; t != null; t = t.parent) { if (t == root) { return true; } }
        return false;
    }

    // An object's path: names from the root joined by '/', same-named siblings told apart by #n
    static string PathOf(GameObject go)
    {
        string path = string.Empty;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            string name = t.gameObject.name;
            if (t.parent != null)
            {
                // Same-named siblings get a 1-based index: two children named Enemy become Enemy#1
                // and Enemy#2, while a unique name gets no suffix.
                List<Transform> same = Enumerable.Range(0, t.parent.childCount).Select(i => t.parent.GetChild(i)).Where(c => c.gameObject.name == name).ToList();
                if (same.Count > 1) { name += "#" + (same.IndexOf(t) + 1); }
            }
            // Names are prepended while climbing, so the root comes first, as in
            // GameManager/UI/playWindow/TravelButton.
            path = path == string.Empty ? name : name + "/" + path;
        }
        return path;
    }

    public string Execute(string line)
    {
        // Only the first word is the command; the rest, trimmed, is the argument.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        // A blank line prints nothing and runs no frame.
        if (words.Length == 0) { return string.Empty; }
        string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
        string output = string.Empty;
        switch (words[0])
        {
            case "tap":
                output = Tap(argument);
                break;
            case "wait":
                float seconds;
                // Invariant culture makes "0.5" parse the same on any locale.
                if (!float.TryParse(argument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
                {
                    // Bad input returns early, so no time passes.
                    return "wait takes a number of seconds\n";
                }
                Engine.Run(seconds, FRAME_TIME);
                break;
            case "back":
                // One frame follows the Escape press so code reading input sees it.
                Input.PressKey(KeyCode.Escape);
                Engine.Frame(FRAME_TIME);
                break;
            case "pause":
                // Pausing runs no frame; resuming runs one so the change takes effect.
                Engine.Pause(true);
                break;
            case "resume":
                Engine.Pause(false);
                Engine.Frame(FRAME_TIME);
                break;
            case "screen":
                output = ScreenText();
                break;
            case "quit":
                // Application.Quit only records the request; the check below acts on it.
                Application.Quit();
                break;
            default:
                // Unknown commands return before the quit check and run no frame.
                return "unknown command: " + words[0] + " (tap PATH, wait SECONDS, back, pause, resume, screen, quit)\n";
        }
        // A quit, the player's or one the game asks for, closes the app once, as Unity's Application.Quit does
        if (Application.QuitRequested && !Ended)
        {
            Engine.Quit();
            Ended = true;
        }
        return output;
    }

    string Tap(string path)
    {
        // Prepending "/" on both sides matches whole path segments only: "TravelButton" matches
        // GameManager/UI/playWindow/TravelButton, but "Button" does not. The first match in tree
        // order wins.
        Button button = Shown().Select(o => o.GetComponent<Button>()).Where(b => b as object != null)
            .FirstOrDefault(b => ("/" + PathOf(b.gameObject)).EndsWith("/" + path));
        if (button == null) { return "no active button at " + path + "\n"; }
        Graphic graphic = button.GetComponent<Graphic>();
        // A button that isn't interactable, or whose Graphic takes no raycasts, is reported
        // disabled; nothing is invoked and no frame runs.
        if (!button.interactable || graphic as object != null && !graphic.raycastTarget) { return PathOf(button.gameObject) + " is disabled\n"; }
        // Invoke runs both the persistent and the runtime listeners.
        try { button.onClick.Invoke(); }
        catch (Exception e)
        {
            // As Unity does, a failing click handler is logged and the game goes on
            Engine.Errors.Add(e);
            Debug.LogError("exception in " + PathOf(button.gameObject) + " onClick: " + e);
        }
        // One frame follows every tap, a failed one included.
        Engine.Frame(FRAME_TIME);
        return string.Empty;
    }

    string ScreenText()
    {
        StringBuilder output = new StringBuilder();
        foreach (GameObject go in Shown())
        {
            Text text = go.GetComponent<Text>();
            // Only enabled Text with content is listed, as "path: text".
            if (text as object != null && text.enabled && !string.IsNullOrEmpty(text.text)) { output.AppendLine(PathOf(go) + ": " + text.text); }
            Button button = go.GetComponent<Button>();
            // Every shown button is listed in brackets; only interactable is checked here, while
            // Tap also refuses buttons whose Graphic ignores raycasts.
            if (button as object != null) { output.AppendLine("[" + PathOf(go) + "]" + (button.interactable ? string.Empty : " (disabled)")); }
        }
        return output.ToString();
    }
}
