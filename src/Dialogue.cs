/*
 * Asset holding an ordered list of dialogue lines, each with a speaker name, portrait, text and an
 * NPC reference filled in at runtime.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "New Dialogue", menuName = "Dialogue System/Dialogue")]
public class Dialogue : ScriptableObject
{
    public List<DialogueLine> dialogueLines = new List<DialogueLine>();
}

[System.Serializable]
public class DialogueLine
{
    public string speakerName;
    public Sprite speakerSprite;
    [TextArea(3, 5)]
    public string text;
    public NPC npcReference;
}
