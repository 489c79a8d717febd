/*
 * Spawns 33 clouds once at start as children of this object, each given a sprite picked at random
 * from sprites.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class CloudGenerator : MonoBehaviour
{
    public Cloud cloudPrefab;
    public Sprite[] sprites;

    [Range(0.5f, 5)]
    public float minSpawnDelay;
    [Range(0.5f, 5)]
    public float maxSpawnDelay;
    
    private float timeSinceLastCloud;
    private float spawnDelay;

    private void Start()
    {
        for (var i = 0; i < 33; i++)
        {
            // The int overload of Random.Range excludes its max, so x is a whole number from -16
            // to 15 and y from -7 to 6.
            var position = new Vector2(Random.Range(-16, 16), Random.Range(-7, 7));
            var newCloud = Instantiate(cloudPrefab, position, Quaternion.identity, transform);
            newCloud.AssignSprite(sprites[Random.Range(0, sprites.Length)]);
        }
    }
}
