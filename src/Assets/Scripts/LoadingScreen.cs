/*
 * Shows the loading state as a line of text while LoadingManager loads, and its error text when
 * loading fails. Start first subscribes one text to each loading state, the error display to
 * FAILED_LOAD and hiding the whole screen to FINISHED_LOADING, and only then calls Load, so every
 * state Load reports already has a handler.
 */
using UnityEngine;
using UnityEngine.UI;

// The start of the game: shows the loading state while LoadingManager loads, and its error when loading fails
public class LoadingScreen : MonoBehaviour
{
    public LoadingManager loadingManager;
    public Text loadingText;
    public Text errorText;

    void Start()
    {
        // The error text stays hidden until FAILED_LOAD reports a failure.
        errorText.gameObject.SetActive(false);
        loadingManager.SubscribeLoading(LoadingManager.LoadingState.PLAYFAB_CONNECTING, () => ShowState("Connecting..."));
        loadingManager.SubscribeLoading(LoadingManager.LoadingState.PURCHASER_SETUP, () => ShowState("Setting up the store..."));
        loadingManager.SubscribeLoading(LoadingManager.LoadingState.LOCAL_LOADING, () => ShowState("Loading your game..."));
        loadingManager.SubscribeLoading(LoadingManager.LoadingState.SYNCING_GAME_DATA, () => ShowState("Syncing game data..."));
        loadingManager.SubscribeLoading(LoadingManager.LoadingState.SYNCING_TOWER_DATA, () => ShowState("Syncing towers..."));
        loadingManager.SubscribeLoading(LoadingManager.LoadingState.SYNCING_OTHER_DATA, () => ShowState("Syncing..."));
        loadingManager.SubscribeLoading(LoadingManager.LoadingState.CREATING_PROFILE, () => ShowState("Creating your profile..."));
        loadingManager.SubscribeLoading(LoadingManager.LoadingState.GAMEMANGER_SETUP_START, () => ShowState("Raising the dead..."));
        loadingManager.SubscribeLoading(LoadingManager.LoadingState.FAILED_LOAD, ShowError);
        // Deactivating this object is what lets the host's Shown list the rest of the game instead
        // of only the loading screen.
        loadingManager.SubscribeLoading(LoadingManager.LoadingState.FINISHED_LOADING, () => gameObject.SetActive(false));
        // Load is called after all the subscriptions so no reported state is missed.
        loadingManager.Load();
    }

    void ShowState(string state)
    {
        loadingText.text = state;
    }

    void ShowError()
    {
        loadingText.text = "Loading failed";
        // The message is read when the failure is reported, not at Start.
        errorText.text = loadingManager.ErrorMessageFormattedText;
        errorText.gameObject.SetActive(true);
    }
}
