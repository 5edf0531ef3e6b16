using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scatters random prefabs around this object as its children. Each run replaces everything under
/// it.
/// </summary>
public class NatureSpawner : MonoBehaviour
{
    [Header("Spawn Settings")]
    public GameObject[] prefabs; // Префабы для спавна
    public int spawnCount = 50;
    public float spawnRadius = 10f;
    public float minDistance = 1.5f;
    public float maxDistance = 3f;
    public float minScale = 0.8f;
    public float maxScale = 1.2f;

    [Header("Randomization")]
    public bool randomRotation = false;
    public bool randomScale = true;
    public bool flipX = true;

    [Header("Ground Settings")]
    public LayerMask groundLayer;
    public float groundCheckHeight = 10f;

    [Header("Hotkeys")]
    public KeyCode spawnHotkey = KeyCode.S;
    public KeyCode clearHotkey = KeyCode.C;
    public bool requireCtrl = true; // Для защиты от случайного нажатия

    [Header("Gizmos")]
    public Color gizmoColor = Color.green;

    private List<Vector3> spawnedPositions = new List<Vector3>();

    void Start()
    {
    }

    void Update()
    {
        // Проверка нажатия с учетом Ctrl
        if (requireCtrl)
        {
            // Only the left Ctrl key is checked as the modifier.
            if (Input.GetKeyDown(spawnHotkey) && Input.GetKey(KeyCode.LeftControl))
            {
                SpawnObjects();
                Debug.Log($"🌳 Spawned by hotkey Ctrl+{spawnHotkey}!");
            }

            if (Input.GetKeyDown(clearHotkey) && Input.GetKey(KeyCode.LeftControl))
            {
                ClearSpawned();
                Debug.Log($"🗑️ Cleared by hotkey Ctrl+{clearHotkey}!");
            }
        }
        else
        {
            if (Input.GetKeyDown(spawnHotkey))
            {
                SpawnObjects();
                Debug.Log($"🌳 Spawned by hotkey {spawnHotkey}!");
            }

            if (Input.GetKeyDown(clearHotkey))
            {
                ClearSpawned();
                Debug.Log($"🗑️ Cleared by hotkey {clearHotkey}!");
            }
        }
    }

    [ContextMenu("Spawn Objects")]
    public void SpawnObjects()
    {
        // Clearing first means repeated runs never stack objects.
        ClearChildren();
        spawnedPositions.Clear();

        for (int i = 0; i < spawnCount; i++)
        {
            // Получаем случайную позицию
            Vector3 position = GetRandomPosition();

            // Проверяем минимальное расстояние до других объектов
            if (IsTooClose(position))
            {
                // Пробуем найти другую позицию
                bool foundPosition = false;
                // One first try plus up to 10 retries. If all of them fall within minDistance of
                // earlier objects, this slot is skipped, so fewer than spawnCount objects may
                // appear.
                for (int attempt = 0; attempt < 10; attempt++)
                {
                    position = GetRandomPosition();
                    if (!IsTooClose(position))
                    {
                        foundPosition = true;
                        break;
                    }
                }

                if (!foundPosition)
                    continue;
            }

            // Создаем объект
            GameObject prefab = prefabs[Random.Range(0, prefabs.Length)];
            GameObject obj = Instantiate(prefab, position, Quaternion.identity);
            obj.transform.parent = transform; // Делаем дочерним объектом спавнера

            // Настраиваем случайный поворот
            if (randomRotation)
            {
                obj.transform.rotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
            }
            else
            {
                // Для 2D обычно поворачивают только по Z или вообще не поворачивают
                obj.transform.rotation = Quaternion.identity;

                // Flipping happens only when randomRotation is off, and roughly half the objects
                // get a negative X scale.
                if (flipX && Random.value > 0.5f)
                {
                    // Отражаем по оси X (переворачиваем горизонтально)
                    Vector3 scale = obj.transform.localScale;
                    scale.x = -Mathf.Abs(scale.x);
                    obj.transform.localScale = scale;
                }
            }

            // Настраиваем случайный масштаб
            if (randomScale)
            {
                float scale = Random.Range(minScale, maxScale);
                // Сохраняем знак отражения
                Vector3 currentScale = obj.transform.localScale;
                // Sign keeps a flip from above: x of -1 with scale 1.1 gives (-1.1, 1.1, 1.1). The
                // prefab's own scale is replaced, not multiplied.
                obj.transform.localScale = new Vector3(
                    Mathf.Sign(currentScale.x) * scale,
                    scale,
                    scale
                );
            }

            spawnedPositions.Add(position);
        }

        // Reports the count actually placed, which can be below spawnCount after skipped slots.
        Debug.Log($"✅ Spawned {spawnedPositions.Count} objects!");
    }

    [ContextMenu("Clear All")]
    public void ClearSpawned()
    {
        ClearChildren();
        spawnedPositions.Clear();

        Debug.Log("🗑️ Cleared all spawned objects!");
    }

    Vector3 GetRandomPosition()
    {
        // Случайная позиция в круге
        Vector2 randomPoint = Random.insideUnitCircle * spawnRadius;
        // The random circle is laid out on X and Y. Y is set to the ground when it is hit.
        Vector3 position = transform.position + new Vector3(randomPoint.x, randomPoint.y, 0);

        // Если есть слой земли, проверяем высоту
        if (groundLayer != 0)
        {
            // Для 2D используем Raycast2D
            RaycastHit2D hit = Physics2D.Raycast(
                position + Vector3.up * groundCheckHeight,
                Vector3.down,
                groundCheckHeight * 2,
                groundLayer
            );

            if (hit.collider != null)
            {
                // Without a hit, the random Y is kept.
                position.y = hit.point.y;
            }
        }

        return position;
    }

    bool IsTooClose(Vector3 position)
    {
        foreach (Vector3 spawnedPos in spawnedPositions)
        {
            // Distance is measured in 3D, including any snapped Y.
            if (Vector3.Distance(position, spawnedPos) < minDistance)
            {
                return true;
            }
        }
        return false;
    }

    void ClearChildren()
    {
        // Удаляем всех дочерних объектов, которые были созданы этим спавнером
        while (transform.childCount > 0)
        {
            DestroyImmediate(transform.GetChild(0).gameObject);
        }
    }

    void OnDrawGizmosSelected()
    {
        // Рисуем радиус спавна
        Gizmos.color = gizmoColor;
        Gizmos.DrawWireSphere(transform.position, spawnRadius);

        // Рисуем заспавненные объекты
        Gizmos.color = Color.yellow;
        foreach (Vector3 pos in spawnedPositions)
        {
            Gizmos.DrawWireSphere(pos, 0.2f);
        }
    }
}
