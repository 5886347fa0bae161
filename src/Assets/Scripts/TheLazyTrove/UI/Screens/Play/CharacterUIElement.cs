/*
 * SummonAnimation shows the cast flame and fires "Spellcast" on the Animators of both the flame
 * and the character model. HandlePlayerAnimationComplete fires the flame's completion trigger and
 * hides the flame again.
 */
using UnityEngine;

public class CharacterUIElement : MonoBehaviour
{
    public GameObject CastFlame;
    public CharacterModel characterModel;

    public void SummonAnimation()
    {
        CastFlame.SetActive(true);
        CastFlame.GetComponent<Animator>().SetTrigger("Spellcast");
        this.characterModel.GetComponent<Animator>().SetTrigger("Spellcast");
    }

    public void HandlePlayerAnimationComplete()
    {
        CastFlame.GetComponent<Animator>().SetTrigger("PlayerAnimationComplete");
        CastFlame.SetActive(false);
    }
}
