/*
 * Two seconds after Start, starts testDialogue on the assigned DialogueManager by calling
 * TestStartDialogue through Invoke, which finds the method by its string name.
 */
using UnityEngine;

public class TestDialogue : MonoBehaviour
{
    public DialogueManager dialogueManager;
    public Dialogue testDialogue;

    void Start()
    {
        // Запускаем диалог через 2 секунды
        Invoke("TestStartDialogue", 2f);
    }

    void TestStartDialogue()
    {
        if (dialogueManager != null && testDialogue != null)
        {
            Debug.Log("TEST: Starting dialogue manually!");
            dialogueManager.StartDialogue(testDialogue);
        }
        else
        {
            Debug.LogError("TEST: DialogueManager or TestDialogue is null!");
        }
    }
}
