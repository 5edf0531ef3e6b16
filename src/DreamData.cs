/*
 * Serializable data for one dream: a name, a picture, multi-line text and a display time.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public class DreamData
{
    public string dreamName;
    public Sprite dreamImage;
    [TextArea(3, 5)]
    public string dreamText;
    public float displayTime = 3f;
}
