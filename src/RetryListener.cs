/*
 * Restarts play after the player dies. OnRetry does nothing while the tracked player is alive;
 * otherwise it spawns a new player from the prefab at this object's position, destroys every Enemy
 * and BananaPeel in the scene, and resets the score and the enemy spawner only when enemies are
 * enabled in settings.
 */
using UnityEngine;

public class RetryListener : MonoBehaviour
{
    private Player player;

    public Player playerPrefab;

    private bool isGamePaused = false;

    void Awake()
    {
        player = FindObjectOfType<Player>();

    }

    public void OnRetry()
    {
        if (!player.IsAlive())
        {
            // The new instance replaces the tracked reference, so the next retry checks the new
            // player's state.
            player = Instantiate(playerPrefab, transform.position, Quaternion.identity);
            Enemy[] enemies = FindObjectsOfType<Enemy>();
            foreach (Enemy enemy in enemies)
            {
                Destroy(enemy.gameObject);
            }

            BananaPeel[] bananaPeels = FindObjectsOfType<BananaPeel>();
            foreach (BananaPeel banana in bananaPeels)
            {
                Destroy(banana.gameObject);
            }

            if (FindObjectOfType<SettingsManager>().areEnemiesEnabled)
            {
                FindObjectOfType<ScoreManager>().ResetScore();
                FindObjectOfType<EnemySpawner>().ResetSpawner();

            }
        }
    }
}
