/*
 * Fills the reward panel shown after a recipe is brewed. The recipe's RewardIdentifier picks the
 * layout: a money amount, a soul gem count, or, for any other identifier, a potion name with no
 * amount line.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UtilityTools;

public class AlchemyRewardUIElement : MonoBehaviour
{
    public Image rewardSprite;
    public Text rewardText;
    public Image rewardItemIcon;
    public Text rewardItemText;
    public Sprite spriteMoney;
    public Sprite spriteSoulGem;

    public void SetReward(AlchemyRecipe recipe, double amountGained)
    {
        // Setup UI
        rewardSprite.sprite = recipe.RewardSprite;

        // Snake oil and the three soul gem identifiers show the item icon and amount. Every other
        // identifier falls to the default branch and is treated as a potion.
        switch (recipe.RewardIdentifier)
        {
            case AlchemyScreen.AlchemyRewardIdentifier.SNAKE_OIL:
                rewardText.text = recipe.RewardDescription;
                rewardItemIcon.gameObject.SetActive(true);
                rewardItemText.gameObject.SetActive(true);
                // amountGained is split into a formatted number and a scale word, giving text in
                // the form "+number scale".
                NumberDetails ndMoney = MoneyTools.GetNumberDetails(amountGained);
                rewardItemIcon.sprite = spriteMoney;
                rewardItemText.text = "+" + ndMoney.FormattedNumber + " " + ndMoney.Scale;
                break;
            case AlchemyScreen.AlchemyRewardIdentifier.SOUL_GEM_1:
            case AlchemyScreen.AlchemyRewardIdentifier.SOUL_GEM_2:
            case AlchemyScreen.AlchemyRewardIdentifier.SOUL_GEM_3:
                rewardText.text = recipe.RewardDescription;
                rewardItemIcon.gameObject.SetActive(true);
                rewardItemText.gameObject.SetActive(true);
                rewardItemIcon.sprite = spriteSoulGem;
                // Math.Round uses round-half-to-even by default, so 4.6 shows "+5 Soul Gems" and
                // 2.5 shows "+2 Soul Gems".
                rewardItemText.text = "+" + Math.Round(amountGained) + " Soul Gems";
                break;
            default: // Potions
                this.rewardText.text = recipe.RewardName + " - " + recipe.RewardDescription;
                // Potions have no amount, so the icon and amount text are hidden.
                rewardItemIcon.gameObject.SetActive(false);
                rewardItemText.gameObject.SetActive(false);
                break;
        }
    }
}
