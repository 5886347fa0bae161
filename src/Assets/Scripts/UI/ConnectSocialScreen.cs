/*
 * Opens Twitch's OAuth authorize page in the external browser when the connect button is clicked;
 * the screen starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectSocialScreen : Screen
{
    public Button twitchConnectButton;
    public Text accessTokenText;

    public override void Initialize()
    {
        HideScreen();
        twitchConnectButton.onClick.AddListener(TryTwitchOAuth);
    }

    public override void OnMinionReset()
    {

    }

    public void TryTwitchOAuth()
    {
        string url = "https://api.twitch.tv/kraken/oauth2/authorize?response_type=token&client_id=YOUR_TWITCH_CLIENT_ID&redirect_uri=undeadtycoon://oauth/callback/twitch/&scope=user_read";
        Application.OpenURL(url);
    }
}
