/*
 * Editor asset for a region: its unlock cost as a base and power pair, ten BusinessDefinition
 * slots named like the business fields of RegionData, and unlocks that belong to the region only.
 */
using UnityEngine;

[CreateAssetMenu()]
public class RegionDefinition : ScriptableObject
{
	public double costToUnlockBase;
	public double costToUnlockPow;
	[Header("BusinessDefinitions")]
	public BusinessDefinition business0;
	public BusinessDefinition business1;
	public BusinessDefinition business2;
	public BusinessDefinition business3;
	public BusinessDefinition business4;
	public BusinessDefinition business5;
	public BusinessDefinition business6;
	public BusinessDefinition business7;
	public BusinessDefinition business8;
	public BusinessDefinition business9;
	[Header("Unlocks")]
	public Unlock[] regionOnlyUnlocks;
}
