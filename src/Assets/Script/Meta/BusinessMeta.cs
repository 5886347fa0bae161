using UnityEngine;


/**
 * This class will be a META/template for every single Business in the game.
 * We will create one for every single business, with all of the variables that will be associated for every business/region in the game.
 */
[CreateAssetMenu]
public class BusinessMeta : ScriptableObject
{
    [Header("Business Meta Data")]
    public string businessName;
    public Sprite icon;
    public Sprite[] overseerIcons;
}
