/*
 * Walks the character in a straight line to a given position over four seconds, then hides it; a
 * separate call shows a thought object. AnimateOffscreen records the start, target and time, and
 * Update moves the character each frame.
 */
using UnityEngine;

public class MonteyCharacterUI : MonoBehaviour
{
    public GameObject suprisedThought;

    // Walk to a new location
    private bool isWalkingOffscreen;
    private Vector3 startingPos;
    private Vector3 endPos;
    private float startTime;
    private float WalkDuration = 4f;

    public void ShowSuprisedThought()
    {
        suprisedThought.SetActive(true);
    }

    void Update()
    {
        if (isWalkingOffscreen)
        {
            // Elapsed fraction of the walk, e.g. 2 seconds in gives 0.5; Lerp clamps values past 1
            // to endPos.
            float walkProgress = (Time.time - startTime)/WalkDuration;
            transform.position = Vector3.Lerp(startingPos, endPos, walkProgress);

            if (walkProgress >= 1)
            {
                isWalkingOffscreen = false;
                this.gameObject.SetActive(false);
            }
        }
    }

    public void AnimateOffscreen(Vector3 endposition)
    {
        // Calls made during a walk are ignored, so the start point and time are not reset.
        if (!isWalkingOffscreen)
        {
            isWalkingOffscreen = true;
            startingPos = transform.position;
            endPos = endposition;
            startTime = Time.time;
            this.GetComponent<Animator>().SetTrigger("Walk");
        }
    }
}
