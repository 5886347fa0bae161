/*
 * A screen that does nothing on initialize or on minion reset.
 */
using UnityEngine;

public class ContactUsSubscreen: Screen
{
    public override void Initialize() {}
    public override void OnMinionReset() {}
}
