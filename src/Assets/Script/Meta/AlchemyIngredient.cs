using UnityEngine;

/**
 * This object is used to define the alchemy ingredient available in-game.
 * A list of all ingredients should be loaded into the alchemy screen.
 */
[CreateAssetMenu]
public class AlchemyIngredient : ScriptableObject
{
    // The name of this ingredient
    public string ingredientName;

    // The sprite of this ingredient
    public Sprite sprite;
}
