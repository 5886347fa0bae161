/*
 * Runs the necromancy summon display: a pool of enemy UI objects, a row of laser animators that
 * "summon" them, and a tutorial character called Montey. SetupElement records one position index
 * per laser, and SetRegion rebuilds the pool with NecromancyLevel × 2 hidden enemies from the
 * region's prefab. StartSummonAnimation shuffles those indices and fires lasers one after another.
 * SpawnEnemy moves a pooled enemy into the active list at a given x, and DespawnEnemy moves it
 * back, broadcasting NecromancyAllEnemiesGone once none are active.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This component handles the all the animating of the summoned enemies 
/// and controlling each enemy can be clicked
/// </summary>
public class NecromancyAreaUI : MonoBehaviour
{
    [Header("Enemies")]
    public GameObject enemyUIContainer;

    [Header("Spawning Beam")]
    public GameObject[] lazers;

    [Header("Montey Tutorial Stuff")]
    public GameObject monetyLazer;
    public MonteyCharacterUI monteyUIPrefab;
    public GameObject montyOffscreenPosition;

    MonteyCharacterUI montey;

    /// <summary>
    /// Laser indices; StartSummonAnimation shuffles them so each summon fires a different random
    /// set of lasers.
    /// </summary>
    List<int> positions = new List<int>();

    /// <summary>
    /// Pool of created but unused enemies; SpawnEnemy takes from the front and DespawnEnemy returns
    /// to the back.
    /// </summary>
    List<EnemyUI> inactiveEnemies = new List<EnemyUI>();
    List<EnemyUI> activeEnemies = new List<EnemyUI>();

    public void SetupElement ( RegionMeta currentRegion)
    {
        for ( int i = 0; i < lazers.Length; i++ )
        {
            positions.Add( i );
        }

        SetRegion( currentRegion );
    }

    public void SetRegion ( RegionMeta currentRegion )
    {
        // Every pooled and active enemy is destroyed, because the new region may use a different
        // enemy prefab.
        foreach ( EnemyUI enemy in inactiveEnemies )
        {
            Destroy( enemy.gameObject );
        }
        foreach ( EnemyUI enemy in activeEnemies )
        {
            Destroy( enemy.gameObject );
        }
        inactiveEnemies.Clear();
        activeEnemies.Clear();

        for ( int i = 0; i < (GameManager.Instance.NecromancyLevel * 2); i++ )
        {
            createEnemyInstance( currentRegion.enemyPrefab );
        }
    }

    void createEnemyInstance ( EnemyUI enemyUIPrefab )
    {
        EnemyUI enemy = Instantiate( enemyUIPrefab );
        // New enemies start at the origin, hidden, with reward text off and no click target until
        // SpawnEnemy activates them.
        enemy.gameObject.transform.SetParent( enemyUIContainer.transform );

        enemy.gameObject.transform.position = new Vector3( 0, 0, 0 );
        enemy.gameObject.SetActive( false );
        enemy.rewardText.enabled = false;
        enemy.gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;

        inactiveEnemies.Add( enemy );
    }

    public void StartSummonAnimation ()
    {
        Shuffle( positions );
        StartCoroutine( SummonEnemies() );
    }

    System.Collections.IEnumerator SummonEnemies ()
    {
        // One laser per necromancy level, at least 1 and at most three fewer than the laser count;
        // with 8 lasers and level 10 that gives 5.
        int enemyCount = Mathf.Clamp( GameManager.Instance.NecromancyLevel, 1, lazers.Length - 3 );
        for ( int i = 0; i < enemyCount; i++ )
        {
            int pos = positions[i];

            lazers[pos].GetComponent<Animator>().SetTrigger( "FireLazer" );
            GameManager.Instance.audioManager.PlaySound( SoundType.SUMMON_BOLT );

            // Unity's integer Random.Range excludes its maximum, so the gap between shots is
            // 0.01–0.14 s.
            yield return new WaitForSeconds( Random.Range( 1, 15 ) * 0.01f );
        }
    }

    public void SpawnEnemy ( float xPosition )
    {
        if ( inactiveEnemies.Count == 0 )
        {
            createEnemyInstance( GameManager.Instance.GetActiveRegionMeta().enemyPrefab );
        }

        // If the pool was empty, the line above has just created one enemy, so index 0 always
        // exists here.
        var enemy = inactiveEnemies[0];
        inactiveEnemies.Remove( enemy );

        Vector3 pos = enemyUIContainer.transform.position;

        // Only x comes from the caller; y and z match the container so every enemy stands on the
        // same line.
        enemy.gameObject.transform.position = new Vector3( xPosition, pos.y, pos.z );
        enemy.gameObject.SetActive( true );
        enemy.gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = true;

        activeEnemies.Add( enemy );
    }

    public void DespawnEnemy (EnemyUI enemy)
    {
        activeEnemies.Remove( enemy );
        inactiveEnemies.Add( enemy );

        // Fires once the last active enemy is returned.
        if ( activeEnemies.Count <= 0 )
        {
            GameManager.Instance.MessagingManager.BroadCast( MessagingManager.MessageType.NecromancyAllEnemiesGone );
        }
    }

    /// <summary>
    /// In-place Fisher–Yates shuffle: each slot i swaps with a random slot from i to the end, and i
    /// itself may be picked.
    /// </summary>
    private void Shuffle<T> ( IList<T> ts )
    {
        var count = ts.Count;
        var last = count - 1;
        for ( var i = 0; i < last; ++i )
        {
            var r = Random.Range( i, count );
            var tmp = ts[i];
            ts[i] = ts[r];
            ts[r] = tmp;
        }
    }

    // Start of Monty Tutorial Stuff

    public void SummonMontey ()
    {
        GameManager.Instance.audioManager.PlaySound( SoundType.SUMMON_BOLT );
        monetyLazer.GetComponent<Animator>().SetTrigger( "FireLazer" );
    }

    public void SpawnMontey ( float xPosition )
    {
        montey = Instantiate( monteyUIPrefab );
        montey.gameObject.transform.SetParent( enemyUIContainer.transform );

        montey.gameObject.transform.position = new Vector3( 0, 0, 0 );
        // SetParent keeps world position by default, so the scale is reset to 1 afterwards so
        // Montey does not inherit the container's scale.
        montey.gameObject.transform.localScale = new Vector3( 1, 1, 1 );
        Vector3 pos = enemyUIContainer.transform.position;

        montey.gameObject.transform.position = new Vector3( xPosition, pos.y, pos.z );
        montey.gameObject.SetActive( true );
        // Broadcasts that Montey has spawned.
        GameManager.Instance.MessagingManager.BroadCast( MessagingManager.MessageType.Tutorial_MonteySpawnComplete );
    }

    public void AnimateMonteyOffscreen ()
    {
        // Guarded because Montey exists only after SpawnMontey has run.
        if ( montey != null )
        {
            montey.AnimateOffscreen( montyOffscreenPosition.transform.position );
        }
    }

    // End of Monty Tutorial Stuff
}
