/*
 * Plays a Dialogue one line at a time in a UI panel. StartDialogue copies the lines into a queue
 * and shows the first one. DisplayNextLine dequeues a line, fills in the portrait and name, and
 * starts TypeText, which reveals the text one character per textSpeed while isTyping is true.
 * Update uses continueKey to finish a line that is still typing or else to advance. An empty queue
 * leads to EndDialogue, which hides the panel and notifies the NPC of the last line.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class DialogueManager : MonoBehaviour
{
    [Header("UI Elements")]
    public GameObject dialoguePanel;
    public Image speakerImage;
    public TextMeshProUGUI dialogueText;
    public TextMeshProUGUI speakerNameText;

    [Header("Settings")]
    public float textSpeed = 0.05f;
    public KeyCode continueKey = KeyCode.T;

    /// <summary>
    /// Created in Start, so StartDialogue needs Start to have run first.
    /// </summary>
    private Queue<DialogueLine> dialogueLines;
    private DialogueLine currentLine;
    private bool isTyping;
    private bool isDialogueActive;
    private Coroutine typingCoroutine;

    void Start()
    {
        dialogueLines = new Queue<DialogueLine>();

        if (dialoguePanel == null)
        {
            Debug.LogError("DialoguePanel not assigned!");
        }
        if (speakerImage == null)
        {
            Debug.LogError("SpeakerImage not assigned!");
        }
        if (dialogueText == null)
        {
            Debug.LogError("DialogueText not assigned!");
        }

        if (dialoguePanel != null)
        {
            dialoguePanel.SetActive(false);
        }
    }

    void Update()
    {
        if (isDialogueActive && Input.GetKeyDown(continueKey))
        {
            if (isTyping)
            {
                // Skips the rest of the reveal: the full text is shown and isTyping is cleared, so
                // the next press advances instead.
                StopCoroutine(typingCoroutine);
                dialogueText.text = currentLine.text;
                isTyping = false;
            }
            else
            {
                DisplayNextLine();
            }
        }
    }

    public void StartDialogue(Dialogue dialogue)
    {
        if (dialogue == null)
        {
            Debug.LogError("Dialogue is null!");
            return;
        }

        if (dialoguePanel == null)
        {
            Debug.LogError("DialoguePanel is null!");
            return;
        }

        Debug.Log("Starting dialogue...");

        // Clearing drops any lines left over from a dialogue that was restarted before it
        // finished.
        dialogueLines.Clear();
        foreach (DialogueLine line in dialogue.dialogueLines)
        {
            dialogueLines.Enqueue(line);
        }

        dialoguePanel.SetActive(true);
        Debug.Log("DialoguePanel active: " + dialoguePanel.activeSelf);

        isDialogueActive = true;

        // With an empty line list, this call goes straight to EndDialogue, so the panel opens and
        // closes within the same call.
        DisplayNextLine();
    }

    void DisplayNextLine()
    {
        if (dialogueLines.Count == 0)
        {
            EndDialogue();
            return;
        }

        currentLine = dialogueLines.Dequeue();

        if (speakerImage != null)
        {
            if (currentLine.speakerSprite != null)
            {
                speakerImage.sprite = currentLine.speakerSprite;
                speakerImage.enabled = true;
            }
            else
            {
                speakerImage.enabled = false;
            }
        }

        if (speakerNameText != null)
        {
            speakerNameText.text = currentLine.speakerName;
        }

        // Stopping the old coroutine keeps two reveals from appending to the same text.
        if (typingCoroutine != null)
        {
            StopCoroutine(typingCoroutine);
        }

        typingCoroutine = StartCoroutine(TypeText(currentLine.text));
    }

    System.Collections.IEnumerator TypeText(string text)
    {
        isTyping = true;
        dialogueText.text = "";

        foreach (char letter in text.ToCharArray())
        {
            dialogueText.text += letter;
            // Each character waits textSpeed, so 40 characters at 0.05 take roughly two seconds.
            yield return new WaitForSeconds(textSpeed);
        }

        isTyping = false;
    }

    void EndDialogue()
    {
        dialoguePanel.SetActive(false);
        isDialogueActive = false;

        if (speakerImage != null)
        {
            speakerImage.enabled = false;
        }

        if (dialogueText != null)
        {
            dialogueText.text = "";
        }

        // Only the line shown last is checked. NPC.StartDialogue sets the reference on every line,
        // so that NPC receives OnDialogueEnd.
        if (currentLine != null && currentLine.npcReference != null)
        {
            currentLine.npcReference.OnDialogueEnd();
        }

        currentLine = null;

        Debug.Log("Dialogue ended!");
    }

    public bool IsDialogueActive()
    {
        return isDialogueActive;
    }
}
