/*
 * Checks three spawners that fill their own transform with clones of prefabs: NatureSpawner on
 * Ctrl+S and Ctrl+C, AdvancedNatureSpawner on Start with a Perlin noise threshold, and
 * GrassSpawner on Ctrl+G, Ctrl+V or SpawnGrass. Children collects what a spawner made.
 * AssertSpread checks that every clone shares the spawner's z, lies within the radius on x and y,
 * and keeps at least minDistance from every other clone. Counts are checked as ranges wherever
 * placements can be rejected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SpawnerTests : SceneTest
{
    static List<Transform> Children(Component spawner)
    {
        List<Transform> children = new List<Transform>();
        // Children are read in index order; clones are parented to the spawner's transform.
        for (int i = 0; i < spawner.transform.childCount; i++)
        {
            children.Add(spawner.transform.GetChild(i));
        }
        return children;
    }

    // Spawners scatter on X and Y around themselves, no two closer than minDistance on screen.
    static void AssertSpread(List<Transform> children, Vector3 center, float radius, float minDistance)
    {
        foreach (Transform child in children)
        {
            Vector3 p = child.position;
            Assert.Equal(center.z, p.z);
            // Vector2.Distance drops z, so only the on-screen spread is measured; 0.001 allows for
            // rounding.
            Assert.True(Vector2.Distance(p, center) <= radius + 0.001);
            foreach (Transform other in children)
            {
                // Each pair is checked both ways, and other == child skips the clone itself.
                Assert.True(other == child || Vector2.Distance(p, other.position) >= minDistance);
            }
        }
    }

    [Fact]
    public void NatureReplacesItsChildrenOnCtrlSAndClearsOnCtrlC()
    {
        NatureSpawner spawner = Add<NatureSpawner>("Nature", 10, 0);
        spawner.prefabs = new[] { Make("Tree"), Make("Rock") };
        spawner.spawnCount = 30;
        spawner.spawnRadius = 5;
        spawner.minDistance = 1;
        spawner.minScale = 0.5f;
        spawner.maxScale = 1.5f;
        // A pre-existing child shows that Ctrl+S removes old children before spawning.
        GameObject old = Make("Old");
        old.transform.parent = spawner.transform;
        Engine.Step(1f / 60);

        // S without Ctrl spawns nothing, leaving only the old child.
        Press(KeyCode.S);
        Assert.Equal(1, spawner.transform.childCount);

        Input.Hold(KeyCode.LeftControl);
        Press(KeyCode.S);
        // old == null shows the earlier child was destroyed.
        Assert.True(old == null);
        List<Transform> children = Children(spawner);
        // 30 tries, of which at least 10 fit with 1-unit spacing in radius 5.
        Assert.InRange(children.Count, 10, 30);
        AssertSpread(children, spawner.transform.position, 5, 1);
        foreach (Transform child in children)
        {
            Assert.Contains(child.gameObject.name, new[] { "Tree(Clone)", "Rock(Clone)" });
            Assert.InRange(Math.Abs(child.localScale.x), 0.5f, 1.5f);
            // Flips use a negative x scale, y takes the same magnitude, and at least one of the
            // clones is flipped.
            Assert.Equal(Math.Abs(child.localScale.x), child.localScale.y);
        }
        Assert.Contains(children, child => child.localScale.x < 0);

        // Ctrl is still held, so this is Ctrl+C.
        Press(KeyCode.C);
        Assert.Equal(0, spawner.transform.childCount);
    }

    [Fact]
    public void AdvancedNatureSpawnsOnStartOnlyWhereTheNoiseReachesTheThreshold()
    {
        AdvancedNatureSpawner spawner = Add<AdvancedNatureSpawner>("Advanced", 40, 0);
        spawner.prefabs = new[] { Make("Pine") };
        spawner.spawnCount = 40;
        Engine.Step(1f / 60);

        List<Transform> children = Children(spawner);
        Assert.InRange(children.Count, 1, 40);
        AssertSpread(children, spawner.transform.position, spawner.spawnRadius, spawner.minDistance);
        foreach (Transform child in children)
        {
            Vector3 p = child.position;
            // The noise is recomputed from each clone's world position with the same scale and a
            // 40-unit offset on x.
            Assert.True(Mathf.PerlinNoise((p.x + 40) * spawner.noiseScale / 100f, p.y * spawner.noiseScale / 100f) >= spawner.densityThreshold);
        }

        // No sample reaches 1.1, so respawning leaves no children, which also shows SpawnObjects
        // clears the old ones first.
        spawner.densityThreshold = 1.1f;
        spawner.SpawnObjects();
        Assert.Equal(0, spawner.transform.childCount);
    }

    [Fact]
    public void GrassSpawnsClustersOnTheGroundOnCtrlGAndClearsOnCtrlV()
    {
        Ground();
        // The spawner sits at y 3 above ground whose top is at y -0.5, and every blade lands at
        // -0.5, so blades are dropped onto groundLayer.
        GrassSpawner grass = Add<GrassSpawner>("Grass", 0, 3);
        grass.grassPrefab = Make("Blade");
        grass.grassCount = 7;
        grass.clusterSize = 5;
        grass.minDistance = 0;
        grass.groundLayer = 1 << GroundLayer;
        Engine.Step(1f / 60);

        Input.Hold(KeyCode.LeftControl);
        Press(KeyCode.G);
        List<Transform> blades = Children(grass);
        // With clusters on, grassCount 7 and clusterSize 5 give 5 blades.
        Assert.Equal(5, blades.Count);
        foreach (Transform blade in blades)
        {
            Assert.Equal(-0.5f, blade.position.y, 3);
            Assert.InRange(blade.localScale.y, grass.minHeight, grass.maxHeight);
            // Only height varies, between minHeight and maxHeight; width stays 1 and rotation
            // stays identity while randomRotation is off.
            Assert.Equal(1, blade.localScale.x);
            Assert.Equal(Quaternion.identity, blade.rotation);
        }

        Press(KeyCode.V);
        Assert.Equal(0, grass.transform.childCount);
    }

    [Fact]
    public void GrassScattersTurnedWithoutClustersOrGroundAndWarnsWithoutAPrefab()
    {
        GrassSpawner grass = Add<GrassSpawner>("Grass", 0, 3);
        grass.grassPrefab = Make("Blade");
        grass.grassCount = 7;
        grass.clusterSize = 5;
        grass.minDistance = 0;
        grass.createClusters = false;
        grass.randomRotation = true;
        grass.SpawnGrass();
        // Without clusters all 7 blades spawn, and with no ground below they stay scattered around
        // the spawner.
        Assert.Equal(7, grass.transform.childCount);
        AssertSpread(Children(grass), grass.transform.position, grass.spawnRadius, 0);
        Assert.Contains(Children(grass), blade => !blade.rotation.Equals(Quaternion.identity));

        // A null prefab clears the existing blades, logs a warning and spawns none.
        grass.grassPrefab = null;
        grass.SpawnGrass();
        Assert.Equal(0, grass.transform.childCount);
        Assert.Contains("Warning: Grass prefab is not assigned!", log.ToString());
    }
}
