/*
 * Runs the summon cooldown: a time that counts up to NecromancyTools.COOLDOWN_TIME_SECONDS, drawn
 * as the cooldown image's fill, with the summon button pressable only once it is full.
 * SetupElement restores a stored time and sets the button's listener, PassTime advances the time,
 * and ResetSummonButton starts the count over. Messages go out through the game's
 * MessagingManager: NecromancySummonReady once when the cooldown completes, NecromancySummon on
 * each press while ready.
 */
using UnityEngine;
using UnityEngine.UI;

// The spellbook button: ready to summon once its cooldown has passed
public class SummonUIElement : MonoBehaviour
{
    public Button summonButton;
    public Image cooldownImage;

    private float currentTime;
    public float CurrentTime { get { return currentTime; } }

    public void SetupElement(float storedCurrentTime)
    {
        currentTime = storedCurrentTime;
        // Clearing the runtime listeners first keeps repeated setups from calling Summon more than
        // once per press.
        summonButton.onClick.RemoveAllListeners();
        summonButton.onClick.AddListener(Summon);
        // Refreshes the fill and the button; a stored time already at the cooldown makes wasReady
        // true, so no ready message is sent.
        PassTime(0);
    }

    public void PassTime(float deltaTime)
    {
        bool wasReady = IsReady;
        // The time is capped at the cooldown: with a cooldown of 10, a time of 9.5 plus 1 gives
        // 10, a fill of 1 and a ready message on this call only.
        currentTime = Mathf.Min(currentTime + deltaTime, UtilityTools.NecromancyTools.COOLDOWN_TIME_SECONDS);
        cooldownImage.fillAmount = currentTime / UtilityTools.NecromancyTools.COOLDOWN_TIME_SECONDS;
        summonButton.interactable = IsReady;
        if (IsReady && !wasReady)
        {
            GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.NecromancySummonReady);
        }
    }

    bool IsReady { get { return currentTime >= UtilityTools.NecromancyTools.COOLDOWN_TIME_SECONDS; } }

    void Summon()
    {
        if (IsReady)
        {
            GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.NecromancySummon);
        }
    }

    public void ResetSummonButton()
    {
        currentTime = 0;
        // After the reset the time is 0, so the button turns off and no message is sent.
        PassTime(0);
    }

    public void NecromancyButtonAnimateStart()
    {
        summonButton.GetComponent<Animator>().SetBool("Animate", true);
    }

    public void NecromancyButtonAnimateStop()
    {
        summonButton.GetComponent<Animator>().SetBool("Animate", false);
    }
}
