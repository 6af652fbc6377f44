/*
 * Scatters trees at random around the spawner when its network object spawns, on the server only;
 * network spawning replicates them to clients.
 */
using UnityEngine;
using Unity.Netcode;

public class TreeSpawner : NetworkBehaviour
{
    [Header("Spawn Settings")]
    [SerializeField] private GameObject treePrefab;
    [SerializeField] private GameObject tree2Prefab;
    /// <summary>
    /// Each iteration creates one tree of each prefab, so treeCount 10 yields 20 trees.
    /// </summary>
    [SerializeField] private int treeCount = 10;
    [SerializeField] private Vector2 spawnArea = new Vector2(20, 20); // Width and height of area

    public override void OnNetworkSpawn()
    {
        if (IsServer)
        {
            SpawnTrees();
        }
    }

    private void SpawnTrees()
    {
        for (int i = 0; i < treeCount; i++)
        {
            // Offsets are uniform within a spawnArea rectangle centred on the spawner, keeping its
            // z.
            Vector3 spawnPosition = transform.position + new Vector3(Random.Range(-spawnArea.x / 2, spawnArea.x / 2), Random.Range(-spawnArea.y / 2, spawnArea.y / 2), 0);
            Vector3 spawnPositionTwo = transform.position + new Vector3(Random.Range(-spawnArea.x / 2, spawnArea.x / 2), Random.Range(-spawnArea.y / 2, spawnArea.y / 2), 0);
            GameObject treeInstance = Instantiate(treePrefab, spawnPosition, Quaternion.identity);
            GameObject tree2Instance = Instantiate(tree2Prefab, spawnPositionTwo, Quaternion.identity);
            // Both prefabs must carry a NetworkObject, or GetComponent returns null here.
            treeInstance.GetComponent<NetworkObject>().Spawn();
            tree2Instance.GetComponent<NetworkObject>().Spawn();
        }
    }

}
