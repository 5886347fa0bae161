/*
 * Handles one enemy's destruction and its return to the necromancy area's pool. Despawn awards
 * soul gems or money, shows the reward text and particles, and broadcasts EnemyDestroyed.
 * EnemyReset hides the enemy, moves it back to its parent's position and hands it back through
 * DespawnEnemy.
 */
using UnityEngine;
using UnityEngine.UI;
using UtilityTools;

public class EnemyUI : MonoBehaviour
{
    public ParticleSystem particles;
    public Text rewardText;
    public Material CoinMaterial;
    public Material SoulGemMaterial;

    public void EnemyReset()
    {
        this.gameObject.SetActive(false);
        this.rewardText.enabled = false;
        // Snapping back to the parent's position lets the next spawn start from the same place.
        this.gameObject.transform.position = this.gameObject.transform.parent.transform.position;
        GameManager.Instance.ui.playWindow.necromanyAreaUI.DespawnEnemy(this);
    }
    public void Despawn()
    {
        this.gameObject.GetComponent<Animator>().SetTrigger("EnemyDestroyed");
        this.rewardText.GetComponent<Animator>().SetTrigger("TriggerAnim");

        // Random.Range(0f, 1f) includes both ends, so values above 0.99 make about one enemy in a
        // hundred give a soul gem instead of money.
        if (Random.Range(0f, 1f) > 0.99f)
        {
            int reward = GameManager.Instance.AwardEnemyDestroySoulGem();
            particles.GetComponent<Renderer>().material = SoulGemMaterial;
            this.rewardText.enabled = true;
            // The whole-number reward shows in the form "+3".
            rewardText.text = "+" + reward.ToString("F0");
        }
        else
        {
            NumberDetails n = GameManager.Instance.AwardEnemyDestroyMoney();
            particles.GetComponent<Renderer>().material = CoinMaterial;
            this.rewardText.enabled = true;
            rewardText.text = "+" + n.FormattedNumber + " " + n.Scale;
        }
        particles.Play();
        // Turning off raycastTarget stops the dying enemy from receiving further taps, which could
        // award it a second time.
        gameObject.GetComponent<Image>().raycastTarget = false;
        GameManager.Instance.audioManager.PlaySound(SoundType.SUMMON_DESTROY);
        GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.EnemyDestroyed);
    }
    public void Deactivate()
    {
        this.EnemyReset();
    }
}
