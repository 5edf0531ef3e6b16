/*
 * Lets the player start this NPC's dialogue by pressing E within interactionRange. Update looks up
 * the Player-tagged object every frame and tints the sprite while the player is in range. It
 * starts dialogue only when canTalk holds, no talk of its own is running and DialogueManager is
 * idle. isTalking stays set until DialogueManager calls OnDialogueEnd at the close.
 */
using UnityEngine;

public class NPC : MonoBehaviour
{
    [Header("Dialogue Settings")]
    public Dialogue dialogue;

    [Header("Visual Feedback")]
    public SpriteRenderer spriteRenderer;

    private DialogueManager dialogueManager;
    private bool isPlayerNear = false;

    public float interactionRange = 2f;
    public bool canTalk = true;
    public Color highlightColor = Color.green;
    public Color normalColor = Color.white;

    private bool isTalking = false;  // Флаг, что диалог идет

    void Start()
    {
        dialogueManager = FindObjectOfType<DialogueManager>();
        if (dialogueManager == null)
        {
            Debug.LogError("DialogueManager not found in scene!");
        }
    }

    void Update()
    {
        // Looked up each frame. With no Player-tagged object, both the tint and the key check are
        // skipped.
        GameObject player = GameObject.FindGameObjectWithTag("Player");

        if (player != null)
        {
            // Vector2 distance ignores Z, so depth differences do not affect range.
            float distance = Vector2.Distance(transform.position, player.transform.position);
            isPlayerNear = distance <= interactionRange;

            if (spriteRenderer != null)
            {
                spriteRenderer.color = isPlayerNear ? highlightColor : normalColor;
            }

            // Проверяем: можно ли говорить И не идет ли уже диалог
            if (isPlayerNear && Input.GetKeyDown(KeyCode.E) && canTalk && !isTalking)
            {
                Debug.Log("E pressed near NPC!");
                if (dialogueManager != null && !dialogueManager.IsDialogueActive())
                {
                    Debug.Log("Starting dialogue!");
                    StartDialogue();
                }
                else
                {
                    Debug.Log("DialogueManager is null or dialogue is active!");
                }
            }
        }
    }

    void StartDialogue()
    {
        if (dialogue == null)
        {
            Debug.LogWarning("No dialogue assigned to NPC: " + gameObject.name);
            return;
        }

        isTalking = true;

        // The lines belong to the shared Dialogue asset, so the reference points to whichever NPC
        // started it last. DialogueManager reads it from the final line to call OnDialogueEnd.
        foreach (DialogueLine line in dialogue.dialogueLines)
        {
            line.npcReference = this;
        }

        dialogueManager.StartDialogue(dialogue);
    }

    // Вызывается когда диалог закончился
    public void OnDialogueEnd()
    {
        isTalking = false;
        Debug.Log("Dialogue ended with: " + gameObject.name);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, interactionRange);
    }
}
