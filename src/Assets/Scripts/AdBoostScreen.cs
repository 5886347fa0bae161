/*
 * Drives the ad-boost screen, where the player watches a rewarded video to extend a timed profit
 * boost. Initialize refreshes the button, the uses-left count and the failure panel, then
 * subscribes handlers so the timer, button and multiplier text follow broadcasts from the
 * messaging manager. WatchAd starts ShowRewardedAd, which either shows the "rewardedVideo"
 * placement or explains why it could not. HandleShowResult turns the ad's outcome into AdWatched
 * and GlobalModifierChange broadcasts or a failure message. The isAdShowing flag is shared by
 * these paths and blocks the Escape-to-close check while an ad is on screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class AdBoostScreen: Screen
{
    public Button watchAdButton;
    public Text adsLeftText;
    public Image adProgressBar;
    public Text adProgressText;
    public Text adMultiplierText;
    public AdFailedUIElement adFailedUI;

    /// <summary>
    /// Set just before Advertisement.Show and cleared by the result callback or a thrown exception,
    /// so Escape cannot close the screen mid-ad.
    /// </summary>
    bool isAdShowing = false;

    public override void OnMinionReset()
    {
        // No upgrades on reset
    }

    public override void Initialize()
    {
        ChangeWatchButton();
        UpdateAdsRemainingText();
        isAdShowing = false;
        adFailedUI.gameObject.SetActive(false);

        // Both AdWatchesChange handlers are needed so the button state and the uses-left count
        // update together after each watch.
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AdBoostUpdate, UpdateTimerText);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AdWatchesChange, ChangeWatchButton);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.AdWatchesChange, UpdateAdsRemainingText);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.GlobalModifierChange, UpdateAdMultiplierText);
    }

    public void UpdateTimerText()
    {
        var time = System.TimeSpan.FromSeconds(GameManager.Instance.AdBoostTimeRemaining);
        var usesRemaining = GameManager.Instance.AdBoostUsesRemaining;

        // Days are folded into the hour field, so 90061 seconds (1 day, 1 h, 1 min, 1 s) shows as
        // "25:01:01" rather than wrapping to "01:01:01".
        adProgressText.text = (time.Days * 24 + time.Hours).ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
        // The bar is scaled against the boost time bought so far (watches used times seconds per
        // watch), with a floor of one watch so that zero uses never divides by zero; the result is
        // clamped to 0..1.
        adProgressBar.fillAmount = Mathf.Clamp((float)time.TotalSeconds/(System.Math.Max(1, AdBoostData.AD_LIMIT_PER_DAY - usesRemaining) * AdBoostData.AD_BOOST_PER_WATCH_SECONDS), 0f, 1.0f);
    }

    void Update()
    {
        if (!isAdShowing)
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                HideScreen();
                // Sets the shared back-button cooldown on Screen after closing.
                Screen.backcooldown = 0.6f;
            }
        }
    }

    /// <summary>
    /// Called by the watch ad button.
    /// Checks to see whether any uses remain.
    /// </summary>
    public void WatchAd()
    {
        if (GameManager.Instance.AdBoostUsesRemaining > 0)
        {
            ShowRewardedAd();
        }
    }

    void UpdateAdsRemainingText()
    {
        adsLeftText.text = GameManager.Instance.AdBoostUsesRemaining.ToString();
    }

    void UpdateAdMultiplierText()
    {

        // A modifier of exactly 1 is treated as 0 before adding 2, so modifier 1 reads "x2" and
        // modifier 3 reads "x5"; the sum is truncated to an int before formatting.
        adMultiplierText.text = "x" + ((int)((GameManager.Instance.ShopAdBoostRevModifier == 1 ? 0: GameManager.Instance.ShopAdBoostRevModifier) + 2)).ToString("##") + " profits for 6 hours";
    }

    void ChangeWatchButton()
    {
        if (GameManager.Instance.AdBoostUsesRemaining > 0)
        {
            watchAdButton.interactable = true;
        }
        else
        {
            watchAdButton.interactable = false;
        }
    }

    void ShowRewardedAd()
    {
        if (Advertisement.IsReady ( "rewardedVideo" ) )
        {
            isAdShowing = true;

            // HandleShowResult runs when the ad ends and clears isAdShowing again.
            var options = new ShowOptions { resultCallback = HandleShowResult };
            try
            {
                Advertisement.Show ( "rewardedVideo" , options );
            }
            catch( System.Exception e)
            {
                Debug.Log("Advertisement.Show failed: " + e.Message);
                isAdShowing = false;
                this.adFailedUI.ShowSetText ( "Uh Oh! An unknown error occured while trying to load the Ad. Please try again in a little while." );
            }

        }
        else
        {
            // If no ad is ready and the device is offline, only an error is shown; if it is
            // online, the same two broadcasts as a finished ad are sent, so the player still gets
            // the boost.
            if(Application.internetReachability == NetworkReachability.NotReachable)
                this.adFailedUI.ShowSetText( "Uh Oh! We weren't able to establish an connection. Please check your internet connection or try again in a little while." );
            else
            {
                this.adFailedUI.ShowSetText( "No ads are currently available to view in your region, but we've awarded you an ad view anyway :)" );
                GameManager.Instance.MessagingManager.BroadCast( MessagingManager.MessageType.AdWatched );
                GameManager.Instance.MessagingManager.BroadCast( MessagingManager.MessageType.GlobalModifierChange );
            }
        }
    }

    void HandleShowResult ( ShowResult result )
    {
        
        // Cleared first, so Escape works again whatever the outcome.
        isAdShowing = false;
        switch ( result )
        {
            case ShowResult.Finished:
                GameManager.Instance.MessagingManager.BroadCast( MessagingManager.MessageType.AdWatched );
                GameManager.Instance.MessagingManager.BroadCast( MessagingManager.MessageType.GlobalModifierChange );
                // Plays particle effect 0 at the progress bar so the reward shows where the timer
                // grows.
                GameManager.Instance.ParticleAt( 0, adProgressBar.transform.position );                
                break;
            // Skipped and failed views only show a message and send no broadcasts, so no boost is
            // given.
            case ShowResult.Skipped:
                this.adFailedUI.ShowSetText( "Yikes! It looks like the ad was skipped before reaching the end, we can only award boosts for full views." );
                break;
            case ShowResult.Failed:
                this.adFailedUI.ShowSetText( "Yikes! We're sorry but the ad failed to load. Please try again in a little while." );
                break;
            default:
                this.adFailedUI.ShowSetText( "Uh Oh! An unknown error occured while trying to load the Ad. Please try again in a little while." );
                break;

        }
    
    }
}
