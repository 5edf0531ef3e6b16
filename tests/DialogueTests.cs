/*
 * Checks DialogueManager and the two scripts that start it. A two-line Dialogue is typed letter by
 * letter into the panel. T first completes the line being typed and then advances, and after the
 * last line the panel closes and the text empties. The NPC test shows E starting a conversation
 * only while the Player-tagged object is in range, with the sprite highlighted meanwhile. The
 * TestDialogue test shows a timed start.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DialogueTests : SceneTest
{
    readonly DialogueManager manager;
    readonly Dialogue dialogue;

    public DialogueTests()
    {
        manager = Add<DialogueManager>("DialogueUI");
        manager.dialoguePanel = Make("Panel");
        manager.speakerImage = Add<Image>("Portrait");
        manager.dialogueText = Add<TextMeshProUGUI>("Text");
        manager.speakerNameText = Add<TextMeshProUGUI>("Name");
        dialogue = ScriptableObject.CreateInstance<Dialogue>();
        dialogue.dialogueLines.Add(new DialogueLine { speakerName = "Spirit", speakerSprite = new Sprite("spirit"), text = "Hello there, little one." });
        // The second line sets no speakerSprite, so showing it must disable the portrait image.
        dialogue.dialogueLines.Add(new DialogueLine { speakerName = "Girl", text = "Who are you?" });
    }

    /// <summary>
    /// An NPC at x with its own SpriteRenderer, whose colour carries the highlight, and the shared
    /// two-line dialogue.
    /// </summary>
    NPC Spirit(float x)
    {
        NPC npc = Add<NPC>("Spirit", x);
        npc.spriteRenderer = npc.gameObject.AddComponent<SpriteRenderer>();
        npc.dialogue = dialogue;
        return npc;
    }

    [Fact]
    public void ShowsLinesOneByOneAndClosesAfterTheLast()
    {
        // The ended log names "Spirit" while the last line's speaker is Girl, so this reference is
        // what the log reports; x 50 keeps the NPC far from everything.
        dialogue.dialogueLines[1].npcReference = Spirit(50);
        // One frame lets Start run, and that is what hides the panel.
        Engine.Step(1f / 60);
        Assert.False(manager.dialoguePanel.activeSelf);

        manager.StartDialogue(dialogue);
        Assert.True(manager.dialoguePanel.activeSelf);
        Assert.Equal("Spirit", manager.speakerNameText.text);
        Assert.True(manager.speakerImage.enabled);
        Assert.Equal("spirit", manager.speakerImage.sprite.name);
        // After 0.2 s the 24-character line is only partly typed.
        Wait(0.2f);
        Assert.NotEqual("Hello there, little one.", manager.dialogueText.text);

        // The first press completes the line being typed, the second shows the next.
        Press(KeyCode.T);
        Assert.Equal("Hello there, little one.", manager.dialogueText.text);
        // Once a line is completed, typing does not run on over it.
        Wait(0.5f);
        Assert.Equal("Hello there, little one.", manager.dialogueText.text);
        Press(KeyCode.T);
        Assert.Equal("Girl", manager.speakerNameText.text);
        // Girl's line has no sprite, so the portrait is switched off rather than left showing the
        // spirit.
        Assert.False(manager.speakerImage.enabled);
        Wait(1);
        Assert.Equal("Who are you?", manager.dialogueText.text);

        Press(KeyCode.T);
        Assert.False(manager.dialoguePanel.activeSelf);
        Assert.False(manager.IsDialogueActive());
        Assert.Equal("", manager.dialogueText.text);
        Assert.Contains("Dialogue ended with: Spirit", log.ToString());
    }

    [Fact]
    public void NullDialogueLogsAnErrorAndOpensNothing()
    {
        Engine.Step(1f / 60);
        manager.StartDialogue(null);
        Assert.Contains("Error: Dialogue is null!", log.ToString());
        Assert.False(manager.dialoguePanel.activeSelf);
        Assert.False(manager.IsDialogueActive());
    }

    [Fact]
    public void NpcHighlightsAndTalksOnlyWhileThePlayerIsInRange()
    {
        NPC npc = Spirit(1.5f);
        GameObject player = Make("Player");
        player.tag = "Player";
        // At 1.5 units the player is in range, and one frame is enough for the highlight colour to
        // be set.
        Engine.Step(1f / 60);
        Assert.Equal(npc.highlightColor, npc.spriteRenderer.color);

        Press(KeyCode.E);
        Assert.True(manager.IsDialogueActive());
        // A second E while the conversation runs starts none.
        Press(KeyCode.E);
        // The count stays at one, proving the second E did not restart the running conversation.
        Assert.Equal(1, Logged("Starting dialogue..."));
        // Two presses per line, complete then advance; the fourth press closes the panel.
        Press(KeyCode.T);
        Press(KeyCode.T);
        Assert.Equal("Girl", manager.speakerNameText.text);
        Press(KeyCode.T);
        Press(KeyCode.T);
        Assert.False(manager.IsDialogueActive());

        Press(KeyCode.E);
        Assert.True(manager.IsDialogueActive());
        Assert.Equal(2, Logged("Starting dialogue..."));
        Press(KeyCode.T);
        Press(KeyCode.T);
        Press(KeyCode.T);
        Press(KeyCode.T);
        // After the second conversation ends, the player moves 4 units away; E there starts
        // nothing and the colour is back to normal.
        player.transform.position = new Vector3(4, 0, 0);
        Press(KeyCode.E);
        Assert.Equal(npc.normalColor, npc.spriteRenderer.color);
        Assert.False(manager.IsDialogueActive());
    }

    [Fact]
    public void TestDialogueOpensTwoSecondsAfterTheSceneStarts()
    {
        // The dialogue opens about 2 s after the scene starts: not yet at 1.9 s, and open by 2.1
        // s.
        TestDialogue test = Add<TestDialogue>("Test");
        test.dialogueManager = manager;
        test.testDialogue = dialogue;
        Wait(1.9f);
        Assert.False(manager.IsDialogueActive());
        Wait(0.2f);
        Assert.True(manager.IsDialogueActive());
        Assert.Equal("Spirit", manager.speakerNameText.text);
    }
}
