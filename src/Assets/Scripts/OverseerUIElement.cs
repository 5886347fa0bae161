/*
 * Shows one hireable overseer row and handles hiring it. SetupUI must run first: it fills the
 * icons and texts, wires the hire button and subscribes ChangeButtons to money changes, so the
 * button turns on and off as the balance crosses the hiring cost. Hire checks funds, applies the
 * overseer, pays, removes the row from the overseer window and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverseerUIElement : MonoBehaviour
{
    [HideInInspector]
    public Overseer overseer;

    [Header ("UI Stuff")]
    public Image managerIcon;
    public Image businessIcon;
    public Text moneyText;
    public Text descriptionModifier;
    public Text descriptionBusiness;
    public Button hireButton;

    public void ChangeButtons ()
    {
        // Checking interactable makes each branch run only when availability flips, so each
        // availability message goes out once per crossing, not on every money change.
        if ( GameManager.Instance.HasEnoughMoney( overseer.CostToHire ) && hireButton.interactable == false )
        {
            hireButton.interactable = true;
            hireButton.GetComponent<Image>().color = new Color( 157.0f / 255, 1f, 0 );
            GameManager.Instance.MessagingManager.BroadCast( MessagingManager.MessageType.OverseerAvailable );
        }
        else if ( !GameManager.Instance.HasEnoughMoney( overseer.CostToHire ) && hireButton.interactable == true )
        {
            hireButton.interactable = false;
            hireButton.GetComponent<Image>().color = Color.white;
            GameManager.Instance.MessagingManager.BroadCast( MessagingManager.MessageType.OverseerUnavailable );
        }
        
    }

    public void SetupUI( Overseer m)
    {
        overseer = m;

        managerIcon.sprite = overseer.Icon;
        businessIcon.sprite = overseer.appliesToBusiness.icon;
        NumberDetails details = UtilityTools.MoneyTools.GetNumberDetails(overseer.CostToHire);
        moneyText.text = details.FormattedNumber + " " + details.Scale;
        descriptionModifier.text = "x" + overseer.RevenueMultiplier.ToString("N0") + " profits";
        descriptionBusiness.text = "for " + overseer.appliesToBusiness.businessName;

        hireButton.onClick.AddListener( HireButtonClick );
        // The button starts disabled, so a later ChangeButtons call enables it once the cost is
        // affordable.
        hireButton.interactable = false;

        GameManager.Instance.MessagingManager.Subscribe( MessagingManager.MessageType.MoneyChange, ChangeButtons );
    }

    public void removeAllListeners ()
    {
        // Pairs with the subscription in SetupUI and the listener added there.
        GameManager.Instance.MessagingManager.Unsubscribe( MessagingManager.MessageType.MoneyChange, ChangeButtons );
        hireButton.onClick.RemoveAllListeners();
    }

    void HireButtonClick ()
    {
        Hire();
    }

    public bool Hire ()
    {
        // Returns false with no side effects when funds fall short, which also covers direct calls
        // that skip the button state.
        if( !GameManager.Instance.HasEnoughMoney( overseer.CostToHire ) )
        {
            return false;
        }

        GameManager.Instance.ApplyOverseer( overseer );
        // Dropped before paying, so any money change from the payment no longer reaches this row's
        // button.
        GameManager.Instance.MessagingManager.Unsubscribe( MessagingManager.MessageType.MoneyChange, ChangeButtons );
        GameManager.Instance.LoseMoney( overseer.CostToHire );

        overseer.SetIsHired( true );

        GameManager.Instance.audioManager.PlaySound( SoundType.UPGRADE );

        GameManager.Instance.ui.overseerWindow.RemoveManagerFromList( this );
        GameManager.Instance.MessagingManager.BroadCast( MessagingManager.MessageType.OverseerUnavailable );

        // Unity's equality treats a destroyed object as null, so the detach and Destroy are
        // skipped if the object is already gone.
        if ( this != null )
        {
            transform.SetParent( null, false );
            Destroy( gameObject );
        }

        return true;
    }
}
