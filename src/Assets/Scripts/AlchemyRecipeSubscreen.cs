/*
 * Builds the alchemy recipe list when initialized: for each inspector-assigned recipe it creates a
 * UI element, sets it up and places it in the container, then records the recipe in a dictionary
 * keyed by its reward identifier.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AlchemyRecipeSubscreen : Screen
{
    [HideInInspector]
    public Dictionary<AlchemyScreen.AlchemyRewardIdentifier, AlchemyRecipe> recipes;
    public AlchemyRecipe[] mRecipes;
    public AlchemyRecipeUIElement recipeUIPrefab;
    public GameObject recipeContainer;

    public override void Initialize()
    {
        recipes = new Dictionary<AlchemyScreen.AlchemyRewardIdentifier, AlchemyRecipe>();

        for (int i = 0; i < mRecipes.Length; i++)
        {
            AlchemyRecipeUIElement recipe = Instantiate(recipeUIPrefab);
            recipe.Setup(mRecipes[i]);
            recipe.gameObject.transform.SetParent(recipeContainer.transform, false);

            // Add throws on a repeated key, so two recipes sharing a RewardIdentifier stop the
            // loop after that second element has already been created.
            recipes.Add(mRecipes[i].RewardIdentifier, mRecipes[i]);
        }
    }

    public override void OnMinionReset()
    {
    }
}
