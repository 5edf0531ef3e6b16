/*
 * Fills a circle of spawnRadius around this object with grass instances parented to it, either
 * scattered or in small clusters, and can clear them again. SpawnGrass and ClearSpawned run from
 * the context menu or, in play mode, from hotkeys read in Update. Both spawn paths pick points,
 * snap them to the ground with a downward raycast when groundLayer is set, and drop points closer
 * than minDistance to ones already kept. The remaining points go to CreateGrass, which sets height
 * and rotation.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrassSpawner : MonoBehaviour
{
    [Header("Grass Settings")]
    public GameObject grassPrefab;
    public int grassCount = 200;
    public float spawnRadius = 10f;
    public float minDistance = 0.3f;

    [Header("Grass Properties")]
    public float minHeight = 0.5f;
    public float maxHeight = 1.5f;
    public bool randomRotation = false;

    [Header("Cluster Settings")]
    public bool createClusters = true;
    public int clusterSize = 5;
    public float clusterRadius = 0.5f;

    [Header("Ground Settings")]
    public LayerMask groundLayer;
    public float groundCheckHeight = 10f;

    [Header("Hotkeys")]
    public KeyCode spawnHotkey = KeyCode.G;      // Клавиша для спавна
    public KeyCode clearHotkey = KeyCode.V;      // Клавиша для очистки
    public bool requireCtrl = true;               // Нужно ли нажимать Ctrl

    [Header("Gizmos")]
    public Color gizmoColor = Color.green;        // Цвет гизмо

    /// <summary>
    /// Shared by IsTooClose and the gizmo drawing. It is cleared together with the children, so
    /// spacing starts fresh on each spawn.
    /// </summary>
    private List<Vector3> spawnedPositions = new List<Vector3>();

    void Start()
    {
    }

    void Update()
    {
        // Проверка хоткеев
        if (requireCtrl)
        {
            // Ctrl + G = спавн
            if (Input.GetKeyDown(spawnHotkey) && Input.GetKey(KeyCode.LeftControl))
            {
                SpawnGrass();
                Debug.Log($"🌿 Spawned grass by hotkey Ctrl+{spawnHotkey}!");
            }
            // Ctrl + V = очистка
            if (Input.GetKeyDown(clearHotkey) && Input.GetKey(KeyCode.LeftControl))
            {
                ClearSpawned();
                Debug.Log($"🗑️ Cleared grass by hotkey Ctrl+{clearHotkey}!");
            }
            // Returning here keeps the plain-key checks below from also firing in Ctrl mode. Only
            // LeftControl counts as the modifier.
            return;
        }

        // G = спавн (без Ctrl)
        if (Input.GetKeyDown(spawnHotkey))
        {
            SpawnGrass();
            Debug.Log($"🌿 Spawned grass by hotkey {spawnHotkey}!");
        }
        // V = очистка (без Ctrl)
        if (Input.GetKeyDown(clearHotkey))
        {
            ClearSpawned();
            Debug.Log($"🗑️ Cleared grass by hotkey {clearHotkey}!");
        }
    }

    [ContextMenu("Spawn Grass")]
    public void SpawnGrass()
    {
        ClearChildren();
        spawnedPositions.Clear();

        if (createClusters)
        {
            SpawnInClusters();
        }
        else
        {
            SpawnRandomly();
        }

        Debug.Log($"✅ Spawned {spawnedPositions.Count} grass objects!");
    }

    void SpawnRandomly()
    {
        // Makes one draw per blade with no retry, so rejected points bring the final count below
        // grassCount.
        for (int i = 0; i < grassCount; i++)
        {
            Vector3 pos = GetRandomPosition();
            if (!IsTooClose(pos))
            {
                CreateGrass(pos);
                spawnedPositions.Add(pos);
            }
        }
    }

    void SpawnInClusters()
    {
        // Uses integer division: 200 blades in clusters of 5 give 40 clusters, while 203 still
        // gives 40 and the remainder is dropped.
        int clusterCount = grassCount / clusterSize;

        for (int c = 0; c < clusterCount; c++)
        {
            // The center may already be snapped to the ground by GetRandomPosition. The offset
            // below then moves each blade up to clusterRadius away from it.
            Vector3 center = GetRandomPosition();

            for (int i = 0; i < clusterSize; i++)
            {
                Vector2 offset = Random.insideUnitCircle * clusterRadius;
                Vector3 pos = center + new Vector3(offset.x, offset.y, 0);

                // The offset can move a blade off the snapped height, so each blade gets its own
                // probe, spanning groundCheckHeight above to groundCheckHeight below it.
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

                if (!IsTooClose(pos))
                {
                    CreateGrass(pos);
                    spawnedPositions.Add(pos);
                }
            }
        }
    }

    void CreateGrass(Vector3 position)
    {
        if (grassPrefab == null)
        {
            Debug.LogWarning("Grass prefab is not assigned!");
            return;
        }

        GameObject grassBlade = Instantiate(grassPrefab, position, Quaternion.identity);
        grassBlade.transform.parent = transform;

        grassBlade.transform.rotation = randomRotation ? Quaternion.Euler(0, 0, Random.Range(0f, 360f)) : Quaternion.identity;

        float height = Random.Range(minHeight, maxHeight);
        // Only Y is scaled, to a random factor between minHeight and maxHeight (0.5 to 1.5 by
        // default). X and Z stay at 1, replacing the prefab's own root scale.
        grassBlade.transform.localScale = new Vector3(1f, height, 1f);
    }

    Vector3 GetRandomPosition()
    {
        Vector2 randomCircle = Random.insideUnitCircle * spawnRadius;
        Vector3 pos = transform.position + new Vector3(randomCircle.x, randomCircle.y, 0);

        // A mask of 0 means no layers are chosen, so the point keeps the height of this object
        // plus the random offset.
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
            // Uses full 3D distance checked against every kept point, so each spawn costs time in
            // proportion to the blades already placed.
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
            // DestroyImmediate lowers childCount at once, so the loop ends. It removes every child
            // of this object, not only grass.
            DestroyImmediate(transform.GetChild(0).gameObject);
        }
    }

    [ContextMenu("Clear All")]
    public void ClearSpawned()
    {
        ClearChildren();
        spawnedPositions.Clear();
        Debug.Log("🗑️ Cleared all grass!");
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = gizmoColor;
        Gizmos.DrawWireSphere(transform.position, spawnRadius);

        Gizmos.color = Color.yellow;
        // Draws small yellow markers at each kept position while the object is selected.
        foreach (Vector3 pos in spawnedPositions)
        {
            Gizmos.DrawWireSphere(pos, 0.1f);
        }
    }
}
