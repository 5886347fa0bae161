/*
 * Exit button handler that passes quitting to GameManager.SaveAndClose; the screen keeps no state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitScreen : Screen
{
    public override void Initialize()
    {

    }

    public override void OnMinionReset()
    {

    }

    public void ExitGame()
    {
        GameManager.Instance.SaveAndClose();
    }

    void Update()
    {
        
    }
}
