/*
 * Base class for UI panels. A static list records open screens in the order they were shown. Show
 * and hide switch the GameObject and keep the list in step, and Escape hides an active screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class Screen : MonoBehaviour
{
    public static List<Screen> openScreens = new List<Screen>();
    public static float backcooldown = 0f;

    // Use this for initialization
    public abstract void Initialize();
    public abstract void OnMinionReset();

    private void Update()
    {
        if(backcooldown > 0)
        {
            return;
        }
        // backcooldown is static, so once one screen hides and sets it, every other screen's
        // Update returns early while it stays above zero.
        if (Input.GetKey(KeyCode.Escape) )
        {
            HideScreen();
            backcooldown = .6f;
        }
    }

    public void ChangeScreenActive()
    {
        bool setActiveTrue = !gameObject.activeSelf;

        if (setActiveTrue)
        {
            ShowScreen();
        }
        else
        {
            HideScreen();
        }
    }

    public virtual void ShowScreen()
    {
        // Removing before adding moves an already open screen to the end, so the list has no
        // duplicates and its last entry is the screen shown most recently.
        if (openScreens.Contains(this))
        {
            openScreens.Remove(this);
        }
        openScreens.Add(this);

        gameObject.SetActive(true);
    }

    public void HideScreen()
    {
        if (openScreens.Contains(this))
        {
            openScreens.Remove(this);
        }
        gameObject.SetActive(false);
    }
}
