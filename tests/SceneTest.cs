using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The scene is one for the whole process, as in the engine, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds its own scene from src/'s scripts, sets their fields as the Inspector would,
/// and steps frames of 1/60 s. What Debug prints is kept in log.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected const int GroundLayer = 8;
    protected const int InteractableLayer = 9;
    protected readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected SceneTest()
    {
        Engine.Reset();
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    protected static void Wait(float seconds)
    {
        for (int frame = 0; frame < Math.Round(seconds * 60); frame++)
        {
            Engine.Step(1f / 60);
        }
    }

    protected static void Press(params KeyCode[] keys)
    {
        Input.Press(keys);
        Engine.Step(1f / 60);
    }

    protected static GameObject Make(string name, float x = 0, float y = 0)
    {
        GameObject obj = new GameObject(name);
        obj.transform.position = new Vector3(x, y, 0);
        return obj;
    }

    protected static T Add<T>(string name, float x = 0, float y = 0) where T : Component, new()
    {
        return Make(name, x, y).AddComponent<T>();
    }

    protected static GameObject Ground()
    {
        GameObject ground = Make("Ground", 0, -1);
        ground.layer = GroundLayer;
        ground.AddComponent<BoxCollider2D>().size = new Vector2(100, 1);
        return ground;
    }

    /// <summary>
    /// A Player-tagged body with a box, an Animator and a PlayerMove, standing on Ground().
    /// </summary>
    protected static PlayerMove Player(float x = 0)
    {
        GameObject player = Make("Player", x, 0);
        player.tag = "Player";
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<BoxCollider2D>();
        player.AddComponent<Animator>();
        PlayerMove move = player.AddComponent<PlayerMove>();
        move.groundLayer = 1 << GroundLayer;
        move.interactableLayer = 1 << InteractableLayer;
        return move;
    }

    // How many times the scripts have logged message.
    protected int Logged(string message)
    {
        return log.ToString().Split(message).Length - 1;
    }

    protected static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
