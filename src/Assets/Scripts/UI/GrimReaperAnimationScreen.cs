/*
 * Plays a reaper summoning sequence. MinionResetStarted shows the screen and triggers a background
 * fade to white. The public FireLazers coroutine fires every lazer in shuffled order with
 * shrinking random gaps, then fires all of them again in quick succession, clears the background
 * and ends the reaper's cast and flame. StartReaperCastAnimation and FireLazers are not called
 * from this class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrimReaperAnimationScreen : Screen
{
    public GameObject backgroundPanel;
    public GameObject grimReaperImage;
    public GameObject grimReaperFlame;
    public LazerUIElement[] lazers;

    public override void Initialize()
    {
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.MinionResetStarted, StartAnimation);
    }

    public override void OnMinionReset()
    {

    }

    private void StartBackgroundFadeToWhite()
    {
        backgroundPanel.GetComponent<Animator>().SetTrigger("Fade");
    }

    public IEnumerator FireLazers()
    {
        List<int> positions = new List<int>(); //create collection

        for (int i = 0; i < lazers.Length; ++i)
        {
            positions.Add(i);
        }
        Shuffle(positions);

        float delay = 0.3f;

        for (int i = 0; i < lazers.Length; ++i)
        {
            // The delay drops by 0.01 for i 0 to 5, by 0.02 for i 6 to 11, and by 0.03 after that.
            // From 0.3 it reaches 0.24 after six lazers and 0.12 after twelve, then clamps to 0.02
            // at i = 15.
            delay -= 0.01f * (1 + Mathf.Floor(i/6));
            if (delay < 0.02f)
            {
                delay = 0.02f;
            }

            GameManager.Instance.audioManager.PlaySound(SoundType.SUMMON_BOLT);
            lazers[positions[i]].GetComponent<Animator>().SetTrigger("FireLazerNoSpawn");
            // The integer Range(1,4) yields 1, 2 or 3, so each wait is one to three times the
            // current delay.
            yield return new WaitForSeconds(UnityEngine.Random.Range(1,4)* delay);
            
        }

        Shuffle(positions);

        GameManager.Instance.audioManager.PlaySound(SoundType.SUMMON_BOLT);
        for (int i = 0; i < lazers.Length; ++i)
        {            
            lazers[positions[i]].GetComponent<Animator>().SetTrigger("FireLazerNoSpawn");
            yield return new WaitForSeconds(0.01f);
        }

        backgroundPanel.GetComponent<Animator>().SetTrigger("FadeToClear");
        grimReaperImage.GetComponent<Animator>().SetTrigger("EndCast");
        grimReaperFlame.GetComponent<Animator>().SetTrigger("EndFlame");
    }

    /// <summary>
    /// Fisher–Yates shuffle in place. The integer Range excludes its maximum, so r runs from i to
    /// count-1. Lists with fewer than two items are left unchanged.
    /// </summary>
    void Shuffle<T>(IList<T> ts)
    {
        var count = ts.Count;
        var last = count - 1;
        for (var i = 0; i < last; ++i)
        {
            var r = UnityEngine.Random.Range(i, count);
            var tmp = ts[i];
            ts[i] = ts[r];
            ts[r] = tmp;
        }
    }

    public void StartReaperCastAnimation()
    {
        grimReaperImage.GetComponent<Animator>().SetTrigger("Cast");
        grimReaperFlame.GetComponent<Animator>().SetTrigger("StartFlame");
    }

    public void StartAnimation()
    {
        ShowScreen();
        StartBackgroundFadeToWhite();        
    }
}
