// A plain stand-in for the Unity engine's sprites, animator and gizmos, not the engine: there is no
// renderer, so each holds what it is given.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A named placeholder for a picture.
    /// </summary>
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats.GetValueOrDefault(name);
        }

        public bool GetBool(string name)
        {
            return bools.GetValueOrDefault(name);
        }
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
