/*
 * PrologueManager on start shows its panel and fades the fade image in, half-way by 0.75 s and
 * full by 2.25 s, and only then shows and types the story. T is ignored until typing ends and the
 * continue prompt shows. After that, T hides the text, the fade goes back out, the panel and fade
 * image are switched off, and a finish message is logged. Turning showPrologueOnStart off skips
 * all of it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PrologueTests : SceneTest
{
    readonly PrologueManager prologue;

    public PrologueTests()
    {
        prologue = Add<PrologueManager>("Prologue");
        prologue.prologuePanel = Make("Panel");
        prologue.fadeImage = Add<Image>("Fade");
        prologue.prologueText = Add<TextMeshProUGUI>("Text");
        prologue.continueText = Add<TextMeshProUGUI>("Continue");
    }

    [Fact]
    public void FadesInTypesTheStoryAndEndsOnTheContinueKeyOnceTyped()
    {
        Wait(0.75f);
        Assert.True(prologue.prologuePanel.activeSelf);
        Assert.InRange(prologue.fadeImage.color.a, 0.3f, 0.7f);
        Assert.False(prologue.prologueText.gameObject.activeSelf);

        Wait(1.5f);
        Assert.Equal(1f, prologue.fadeImage.color.a);
        Assert.True(prologue.prologueText.gameObject.activeSelf);
        string typed = prologue.prologueText.text;
        Assert.StartsWith("Ты", typed);

        // Ignored while the text is being typed.
        Press(KeyCode.T);
        Assert.True(prologue.prologueText.gameObject.activeSelf);
        Assert.False(prologue.continueText.gameObject.activeSelf);

        // 15 s more is enough to finish typing; the text only ever grows.
        Wait(15);
        Assert.True(prologue.prologueText.text.Length > typed.Length);
        Assert.EndsWith("избавиться от всех проблем...", prologue.prologueText.text);
        Assert.True(prologue.continueText.gameObject.activeSelf);

        Press(KeyCode.T);
        Assert.False(prologue.prologueText.gameObject.activeSelf);
        Assert.False(prologue.continueText.gameObject.activeSelf);
        Assert.True(prologue.fadeImage.gameObject.activeSelf);

        // The fade-out completes within 2 s, and only then are the panel and fade image turned
        // off.
        Wait(2);
        Assert.Equal(0f, prologue.fadeImage.color.a);
        Assert.False(prologue.prologuePanel.activeSelf);
        Assert.False(prologue.fadeImage.gameObject.activeSelf);
        Assert.Contains("Prologue finished!", log.ToString());
    }

    [Fact]
    public void WithShowPrologueOnStartOffPanelAndFadeStartHidden()
    {
        // Set before the first frame so Start sees it.
        prologue.showPrologueOnStart = false;
        Wait(1);
        Assert.False(prologue.prologuePanel.activeSelf);
        Assert.False(prologue.fadeImage.gameObject.activeSelf);
    }
}
