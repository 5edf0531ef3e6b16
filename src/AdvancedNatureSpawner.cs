/*
 * Scatters randomly chosen prefabs as children inside a circle of spawnRadius around this object,
 * on Start or from the context menu. SpawnObjects clears earlier children and the shared position
 * list. It then draws points from GetRandomPosition and keeps a point only if its Perlin noise
 * reaches densityThreshold and IsTooClose finds no earlier point within minDistance.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdvancedNatureSpawner : MonoBehaviour
{
    [Header("Spawn Settings")]
    public GameObject[] prefabs;
    public int spawnCount = 100;
    public float spawnRadius = 15f;
    public float minDistance = 1.5f;

    [Header("Noise Settings")]
    public float noiseScale = 2f;
    public float densityThreshold = 0.5f;

    [Header("Ground Settings")]
    public LayerMask groundLayer;
    public float clusterSize = 3f;
    public float groundCheckHeight = 10f;

    private List<Vector3> spawnedPositions = new List<Vector3>();

    [ContextMenu("Spawn Objects")]
    public void SpawnObjects()
    {
        ClearChildren();
        spawnedPositions.Clear();

        int attempts = 0;
        // Allows ten draws per wanted object, so 100 gives 1000. When most draws are rejected, the
        // loop stops early with fewer objects, as the final log shows.
        int maxAttempts = spawnCount * 10;
        int successCount = 0;

        while (successCount < spawnCount && attempts < maxAttempts)
        {
            attempts++;

            Vector3 spawnPos = GetRandomPosition();

            // Inputs are scaled by noiseScale/100, so with noiseScale 2 a coordinate of 50 samples
            // at 1.0. Nearby points get similar values, so accepted spawns form patches.
            float noise = Mathf.PerlinNoise(
                (spawnPos.x + transform.position.x) * noiseScale / 100f,
                (spawnPos.y + transform.position.y) * noiseScale / 100f
            );

            if (noise < densityThreshold) continue;

            if (IsTooClose(spawnPos)) continue;

            GameObject prefab = prefabs[Random.Range(0, prefabs.Length)];
            GameObject spawned = Instantiate(prefab, spawnPos, Quaternion.identity);
            spawned.transform.parent = transform;
            spawned.transform.rotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));

            // A position is recorded only after a successful spawn, so IsTooClose compares against
            // placed objects and not against rejected draws.
            spawnedPositions.Add(spawnPos);
            successCount++;
        }

        Debug.Log($"Spawned {successCount} objects!");
    }

    Vector3 GetRandomPosition()
    {
        Vector2 randomCircle = Random.insideUnitCircle * spawnRadius;
        // Spreads on X and Y; the ground raycast, when it hits, sets Y to the ground.
        Vector3 pos = transform.position + new Vector3(randomCircle.x, randomCircle.y, 0);

        // A mask of 0 selects no layers, so the probe is skipped. Otherwise the ray spans from
        // groundCheckHeight above the point to groundCheckHeight below it, so 10 gives y+10 down
        // to y-10.
        if (groundLayer != 0)
        {
            RaycastHit2D hit = Physics2D.Raycast(
                pos + Vector3.up * groundCheckHeight,
                Vector3.down,
                groundCheckHeight * 2,
                groundLayer
            );

            if (hit.collider != null)
            {
                pos.y = hit.point.y;
            }
        }

        return pos;
    }

    bool IsTooClose(Vector3 position)
    {
        foreach (Vector3 pos in spawnedPositions)
        {
            if (Vector3.Distance(position, pos) < minDistance)
            {
                return true;
            }
        }
        return false;
    }

    void ClearChildren()
    {
        while (transform.childCount > 0)
        {
            // DestroyImmediate lowers childCount at once, which lets this loop end. A deferred
            // Destroy would keep returning the same child here.
            DestroyImmediate(transform.GetChild(0).gameObject);
        }
    }

    void Start()
    {
        SpawnObjects();
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, spawnRadius);
    }
}
