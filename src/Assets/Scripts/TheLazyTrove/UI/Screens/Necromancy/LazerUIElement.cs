/*
 * Asks the necromancy area to spawn an enemy, or a Montey, at this object's current horizontal
 * position.
 */
using UnityEngine;

public class LazerUIElement : MonoBehaviour
{
    public void SpawnEnemy()
    {
        GameManager.Instance.ui.playWindow.necromanyAreaUI.SpawnEnemy(gameObject.transform.position.x);
    }

    public void SpawnMontey()
    {
        GameManager.Instance.ui.playWindow.necromanyAreaUI.SpawnMontey(gameObject.transform.position.x);
    }
}
