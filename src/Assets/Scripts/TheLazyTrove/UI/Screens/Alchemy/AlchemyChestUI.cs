/*
 * Drives one chest's open and fade animations through its Animator and reports each finished step
 * over the messaging manager. Setup or Reset arms the chest with an ingredient sprite and clears
 * the fade flag. OpenChest and FadeAway only fire Animator triggers. The flags flip later, in
 * ChestOpenAnimationComplete and FadedAway, which then broadcast AlchemyChestOpened and
 * AlchemyChestFaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlchemyChestUI : MonoBehaviour
{
    public Image ingredientSprite;

    private bool isOpen; // true if chest has opened
    private bool isFaded; // true if chest has dissolved away. Prevent accidental double removal
    private AlchemyIngredient activeIngredient;

    public void Setup(bool _isOpen, AlchemyIngredient _ingredient)
    {
        this.gameObject.SetActive(true);
        isOpen = _isOpen;
        isFaded = false;

        activeIngredient = _ingredient;

        // Set sprite
        ingredientSprite.sprite = activeIngredient.sprite;

        if (isOpen)
        {
            OpenChest();
        }
    }

    /// <summary>
    /// isOpen becomes true only here or through Setup, so until this runs, OpenChest can fire the
    /// Open trigger and sound again.
    /// </summary>
    public void ChestOpenAnimationComplete()
    {
        isOpen = true;
        GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.AlchemyChestOpened);
    }

    public bool IsOpen { get => isOpen; }
    public bool IsFaded { get => isFaded; }

    // Must be called after Setup
    public void OpenChest()
    {
        if (!isOpen)
        {
            this.GetComponent<Animator>().SetTrigger("Open");
            GameManager.Instance.audioManager.PlaySound(SoundType.ALCHEMY_CHEST_OPEN);
        }
    }

    public void FadeAway()
    {
        if (!isFaded)
        {
            this.GetComponent<Animator>().SetTrigger("FadeAway");
        }
    }

    /// <summary>
    /// Until this sets isFaded, FadeAway keeps refiring its trigger; the object is deactivated
    /// before the broadcast goes out.
    /// </summary>
    public void FadedAway()
    {
        this.gameObject.SetActive(false);
        isFaded = true;
        GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.AlchemyChestFaded);
    }

    /// <summary>
    /// Setup(false, ...) clears both flags before the Reset trigger, so the same chest can open and
    /// fade again.
    /// </summary>
    public void Reset(AlchemyIngredient ingredient)
    {
        this.gameObject.SetActive(true);
        Setup(false, ingredient);
        this.GetComponent<Animator>().SetTrigger("Reset");
    }
}
