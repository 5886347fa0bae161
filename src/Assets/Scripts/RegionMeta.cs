/*
 * Stores a region's name, travel text, sprites and enemy prefab as an asset created from Unity's
 * Create menu.
 */
using UnityEngine;


[CreateAssetMenu]
public class RegionMeta : ScriptableObject
{
    public string RegionName;
    public string regionTravelDescription;
    public Sprite regionIcon;
    public Sprite travelBackground;
    public Sprite necromancyAreaBackground;
    public EnemyUI enemyPrefab;
}
