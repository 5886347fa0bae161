/*
 * Shows a recipe's required ingredients, its reward sprite and its list description in a recipe
 * row.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlchemyRecipeUIElement : MonoBehaviour
{
    public Image ingredient1;
    public Image ingredient2;
    public Image ingredient3;
    public Image rewardSprite;
    public Text rewardDescription;

    public void Setup(AlchemyRecipe recipe)
    {
        int ingredientCount = recipe.RequiredIngredientCount;

        // Slots fill in order up to the required count. Every filled slot uses the same
        // RequiredIngredient sprite, and slots past the count keep whatever sprite they had.
        if (ingredientCount > 0) ingredient1.sprite = recipe.RequiredIngredient.sprite;
        if (ingredientCount > 1) ingredient2.sprite = recipe.RequiredIngredient.sprite;
        if (ingredientCount > 2) ingredient3.sprite = recipe.RequiredIngredient.sprite;

        this.rewardSprite.sprite = recipe.RewardSprite;
        this.rewardDescription.text = recipe.ListDescription;
    }
}
