/*
 * Shows one potion's stock count. For timed potions it also shows a countdown text and a radial
 * fill, refreshed on every AlchemyPotionTimerChange broadcast that Setup subscribes to.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AlchemyPotionButtonUI : MonoBehaviour
{
    public AlchemyRecipe potion;
    public Image buttonImage;
    public Text buttonAmountText;
    public Image timerImage;
    public Text timerText;

    private GameManager.AlchemyPotionIdentifier id;

    public void Setup(GameManager.AlchemyPotionIdentifier _id)
    {
        id = _id;

        if(potion.isTimed)
        {
            GameManager.Instance.MessagingManager.Subscribe(
                MessagingManager.MessageType.AlchemyPotionTimerChange, UpdatePotionTimer);
        }
    }

    public void UpdatePotionAmountText()
    {
        // id is only set by Setup, so Setup must run before this is called.
        buttonAmountText.text = GameManager.Instance.PotionCount(id).ToString();
    }

    public void ShowPotionInformationDialog()
    {
    }

    public void UpdatePotionTimer()
    {
        if (potion.isTimed)
        {
            TimeSpan t = TimeSpan.FromSeconds(GameManager.Instance.PotionTimeLeft(id));
            // Hours appear only when they are nonzero: 3725 seconds gives "01:02:05", and 125
            // seconds gives "02:05".
            timerText.text = (t.Hours <= 0 ? string.Empty : t.Hours.ToString("00") + ":")
                                + t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00");
            // The fill is time remaining over the full duration, clamped to 0..1; 1800 of 3600
            // seconds left gives 0.5.
            timerImage.fillAmount = Mathf.Clamp((float)(t.TotalSeconds/potion.potionDurationSecods), 0, 1);
        }
    }
}
