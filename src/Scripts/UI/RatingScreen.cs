/*
 * Screen subclass whose initialization and minion-reset hooks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class RatingScreen : Screen
{

    public RatingScreen(){ }

    public override void Initialize()
    {
    }

    public override void OnMinionReset()
    {
       
    }
}
