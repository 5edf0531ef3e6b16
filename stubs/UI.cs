// A plain stand-in for UnityEngine.UI and TextMeshPro, not the packages: each element holds what it
// is given, and the host prints it.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text;
    }

    /// <summary>
    /// value is the selected option's index, -1 for none.
    /// </summary>
    public class TMP_Dropdown : Behaviour
    {
        public int value;
    }
}
