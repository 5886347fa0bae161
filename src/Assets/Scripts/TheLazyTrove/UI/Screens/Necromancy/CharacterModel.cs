/*
 * Relays the end of the spellcast animation by broadcasting CharacterSpellcastAnimationComplete
 * through the messaging manager.
 */
using UnityEngine;

public class CharacterModel : MonoBehaviour
{
    public void SpellcastAnimationComplete()
    {
        GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.CharacterSpellcastAnimationComplete);
    }
}
