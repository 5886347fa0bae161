/*
 * Editor asset holding one dialog entry: a sprite, its text and a character name.
 */
using UnityEngine;

[CreateAssetMenu()]
public class DialogDefinition : ScriptableObject
{
	public Sprite sprite;
	public string text;
	public string characterName;
}
