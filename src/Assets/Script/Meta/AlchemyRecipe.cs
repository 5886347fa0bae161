using UnityEngine;

/**
 * This object is used to define the details of an alchemy recipe/ 
 *  Only one recipe should be loaded into the alchemy screen at a time.
 */
[CreateAssetMenu]
public class AlchemyRecipe : ScriptableObject
{
    [Header("Ingredients")]
    // The required ingredients needed for this recipe
    public AlchemyIngredient RequiredIngredient;
    
    // The required ingredient count of each ingredient needed to make this recipe
    public int RequiredIngredientCount;

    // The percent chance that this recipe will be successful
    public float chance;

    // Is this recipe timed or instant in effect?
    public bool isTimed;
    public double potionDurationSecods;

    [Header("Reward")]
    // The AlchemyRewardIdentifier that this recipe will enable if successful
    public AlchemyScreen.AlchemyRewardIdentifier RewardIdentifier;

    // Sprite to display when this recipe is succesfully crafted.
    public Sprite RewardSprite;

    // The name of the reward received
    public string RewardName;

    // The description of the reward received
    public string RewardDescription;

    // Sometimes we need a different description to description in the list, specifically for gems
    public string ListDescription;
}
