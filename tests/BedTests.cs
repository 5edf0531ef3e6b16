/*
 * Drives a BedSleep through whole sleeps in a scene with ground and a player. E at the bed is
 * refused until SpiritTalked is called. After that, E opens the sleep panel, fades to black and
 * shows the next dream's picture and text, and T fades back and returns control to the player. The
 * constructor wires the panel, fade, dream and continue UI as the Inspector would, then steps one
 * frame so Start has run before any key is pressed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BedTests : SceneTest
{
    readonly BedSleep bed;
    readonly PlayerMove player;

    public BedTests()
    {
        Ground();
        player = Player();
        // The bed is 1.5 units right of the player at x 0, close enough that E reaches it without
        // walking.
        bed = Add<BedSleep>("Bed", 1.5f);
        bed.sleepPanel = Make("SleepPanel");
        bed.fadeImage = Add<Image>("Fade");
        // The fade starts opaque black; the tests read its alpha, which goes to 1 while asleep and
        // back to 0 on waking.
        bed.fadeImage.color = Color.black;
        bed.dreamImage = Add<Image>("DreamImage");
        bed.dreamText = Add<TextMeshProUGUI>("DreamText");
        bed.continueText = Add<TextMeshProUGUI>("Continue");
        // Two dreams only, so the second test's third sleep has no dream of its own.
        bed.dreams = new[] { Dream("first"), Dream("second") };
        Engine.Step(1f / 60);
    }

    static DreamData Dream(string name)
    {
        return new DreamData { dreamName = name, dreamImage = new Sprite(name), dreamText = "The " + name + " dream." };
    }

    [Fact]
    public void PlaysADreamOnceTheSpiritHasBeenTalkedTo()
    {
        Press(KeyCode.E);
        Assert.Equal(1, Logged("Сначала нужно поговорить с духом!"));
        Assert.False(bed.sleepPanel.activeSelf);

        bed.SpiritTalked();
        Press(KeyCode.E);
        Assert.False(player.enabled);
        Assert.True(bed.sleepPanel.activeSelf);
        // Right is held through the dream to show that the player, disabled while asleep, stays at
        // x 0.
        Input.Hold(KeyCode.RightArrow);
        // Timeline from the E press: full black by 1.6 s, the dream picture 0.6 s later, and the
        // whole text plus the continue prompt 1 s after that.
        Wait(1.6f);
        Assert.Equal(1f, bed.fadeImage.color.a);
        Wait(0.6f);
        Assert.True(bed.dreamImage.gameObject.activeSelf);
        Assert.Equal("first", bed.dreamImage.sprite.name);
        Assert.Equal(Color.white, bed.dreamImage.color);
        Wait(1);
        Assert.Equal("The first dream.", bed.dreamText.text);
        Assert.True(bed.continueText.gameObject.activeSelf);
        Assert.Equal(0, player.transform.position.x, 2);
        Input.Release(KeyCode.RightArrow);

        // T hides the picture and text within a few frames, and 1.6 s later the fade is clear, the
        // panel is closed and one sleep is counted.
        Press(KeyCode.T);
        Wait(0.1f);
        Assert.False(bed.dreamImage.gameObject.activeSelf);
        Assert.False(bed.dreamText.gameObject.activeSelf);
        Wait(1.6f);
        Assert.Equal(0f, bed.fadeImage.color.a);
        Assert.False(bed.sleepPanel.activeSelf);
        Assert.True(player.enabled);
        Assert.Equal(1, bed.sleepCount);
    }

    [Fact]
    public void RepeatsTheLastDreamEndsWithTheClosingMessageAndResets()
    {
        // Three sleeps against two dreams: the third sleep shows the second dream again.
        bed.maxSleeps = 3;
        bed.SpiritTalked();
        for (int sleep = 0; sleep < 2; sleep++)
        {
            Press(KeyCode.E);
            Wait(4);
            Press(KeyCode.T);
            Wait(2);
        }
        Assert.Equal(2, bed.sleepCount);

        Press(KeyCode.E);
        Wait(4);
        Assert.Equal("second", bed.dreamImage.sprite.name);
        Assert.Equal("The second dream.", bed.dreamText.text);
        Press(KeyCode.T);
        Wait(2);
        Assert.True(bed.dreamText.gameObject.activeSelf);
        // On the last allowed sleep, the first T swaps the dream text for the closing message, and
        // only a second T ends the sleep.
        Assert.Equal("Ты увидела все сны...\nЧто же будет дальше?", bed.dreamText.text);
        Press(KeyCode.T);
        Wait(2);
        Assert.False(bed.sleepPanel.activeSelf);
        Assert.Equal(3, bed.sleepCount);

        // With sleepCount at maxSleeps, E only logs and opens nothing.
        Press(KeyCode.E);
        Assert.Equal(1, Logged("Все сны уже просмотрены!"));
        Assert.False(bed.sleepPanel.activeSelf);

        // ResetSleep zeroes the count and also clears the spirit flag, since the next E is refused
        // with the first message again.
        bed.ResetSleep();
        Assert.Equal(0, bed.sleepCount);
        Press(KeyCode.E);
        Assert.Equal(1, Logged("Сначала нужно поговорить с духом!"));
        Assert.False(bed.sleepPanel.activeSelf);
    }
}
