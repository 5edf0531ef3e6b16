/*
 * Checks PlayerMove and Door on a 100-wide ground at y -1, with the player standing on it at y 0.
 * Movement tests hold keys and read back the Rigidbody2D velocity, the position, the facing from
 * localScale.x and the Animator parameters PlayerMove sets. The ladder test shows a Ladder-tagged
 * trigger turning gravity off and vertical keys into climbing. DoorTests give a door on the
 * interactable layer a solid box and a reach trigger, and show E toggling its sprite and solidity,
 * with a highlight while the player is near.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : SceneTest
{
    readonly PlayerMove player;
    readonly Rigidbody2D body;
    readonly Animator animator;

    public PlayerTests()
    {
        Ground();
        player = Player();
        body = player.GetComponent<Rigidbody2D>();
        animator = player.GetComponent<Animator>();
        Engine.Step(1f / 60);
    }

    [Fact]
    public void WalksByTheHorizontalAxisAndFacesTheWayItMoves()
    {
        Input.Hold(KeyCode.RightArrow);
        Wait(0.5f);
        // Velocity x equals moveSpeed exactly, and 30 frames of walking put x between 2.3 and 2.6.
        Assert.Equal(player.moveSpeed, body.velocity.x);
        Assert.InRange(player.transform.position.x, 2.3f, 2.6f);
        Assert.Equal(0, player.transform.position.y, 2);
        // Facing is the sign of localScale.x: 1 for right, -1 for left.
        Assert.Equal(1, player.transform.localScale.x);
        Assert.Equal(player.moveSpeed, animator.GetFloat("Speed"));
        Assert.True(animator.GetBool("IsGrounded"));

        Input.Release(KeyCode.RightArrow);
        // A walks left just as the left arrow does, so the horizontal axis reads both keys.
        Input.Hold(KeyCode.A);
        Wait(0.2f);
        Assert.Equal(-player.moveSpeed, body.velocity.x);
        Assert.Equal(-1, player.transform.localScale.x);

        Input.Release(KeyCode.A);
        Wait(0.2f);
        Assert.Equal(0, body.velocity.x);
        // Releasing stops the body at once but keeps the last facing.
        Assert.Equal(-1, player.transform.localScale.x);
    }

    [Fact]
    public void JumpsOnlyFromGroundOnItsLayer()
    {
        Press(KeyCode.Space);
        // Press lasts one frame, so the upward velocity is set within that frame.
        Assert.True(body.velocity.y > 4);
        Wait(0.3f);
        Assert.True(player.transform.position.y > 1);
        Assert.False(animator.GetBool("IsGrounded"));
        float rising = body.velocity.y;
        // A second Space in the air adds no lift; the velocity only keeps falling.
        Press(KeyCode.Space);
        Assert.True(body.velocity.y < rising);

        Wait(2);
        Assert.Equal(0, player.transform.position.y, 2);
        // The ground is no longer in groundLayer, so the player never counts as grounded and Space
        // does nothing.
        player.groundLayer = 1 << InteractableLayer;
        Press(KeyCode.Space);
        Wait(0.2f);
        Assert.Equal(0, player.transform.position.y, 2);
    }

    [Fact]
    public void ClimbsInALadderTriggerWithoutGravityAndGetsItBackOnLeaving()
    {
        // The trigger spans x 1.5 to 2.5 and y -0.5 to 5.5; 0.4 s of walking right ends inside it.
        GameObject ladder = Make("Ladder", 2, 2.5f);
        ladder.tag = "Ladder";
        BoxCollider2D box = ladder.AddComponent<BoxCollider2D>();
        box.size = new Vector2(1, 6);
        box.isTrigger = true;

        Input.Hold(KeyCode.RightArrow);
        Wait(0.4f);
        Input.Release(KeyCode.RightArrow);
        Wait(0.2f);
        Assert.True(animator.GetBool("IsOnLadder"));
        // With gravity off on the ladder, the player stays put once the keys are released.
        Assert.Equal(0, body.gravityScale);

        Input.Hold(KeyCode.UpArrow);
        Wait(0.5f);
        // Up sets velocity y to climbSpeed, and the height holds after release because there is no
        // gravity.
        Assert.Equal(player.climbSpeed, body.velocity.y);
        Assert.InRange(player.transform.position.y, 1.3f, 1.6f);
        Input.Release(KeyCode.UpArrow);
        Wait(0.5f);
        Assert.InRange(player.transform.position.y, 1.3f, 1.6f);
        Press(KeyCode.Space);
        // Space on a ladder gives no jump.
        Assert.Equal(0, body.velocity.y);

        // Walking right leaves the trigger, restoring gravityScale to 1, and the player falls back
        // to y 0.
        Input.Hold(KeyCode.RightArrow);
        Wait(0.5f);
        Assert.False(animator.GetBool("IsOnLadder"));
        Assert.Equal(1, body.gravityScale);
        Wait(0.5f);
        Assert.Equal(0, player.transform.position.y, 2);
    }
}

public class DoorTests : SceneTest
{
    readonly PlayerMove player;
    readonly Door door;
    readonly Sprite closed = new Sprite("closed");
    readonly Sprite open = new Sprite("open");

    public DoorTests()
    {
        Ground();
        player = Player();
        // The door at x 3 is 3 tall and stands on the ground; its solid box becomes doorCollider,
        // which the door toggles.
        GameObject obj = Make("Door", 3, 1);
        obj.layer = InteractableLayer;
        door = obj.AddComponent<Door>();
        BoxCollider2D solid = obj.AddComponent<BoxCollider2D>();
        solid.size = new Vector2(1, 3);
        door.doorCollider = solid;
        // The trigger keeps the open door within reach, so that it can be closed again.
        BoxCollider2D reach = obj.AddComponent<BoxCollider2D>();
        reach.size = new Vector2(1, 3);
        reach.isTrigger = true;
        obj.AddComponent<SpriteRenderer>();
        door.closedSprite = closed;
        door.openSprite = open;
    }

    void Walk(KeyCode key, float seconds)
    {
        Input.Hold(key);
        Wait(seconds);
        Input.Release(key);
    }

    [Fact]
    public void OpensAndClosesOnEAndBlocksOnlyWhileClosed()
    {
        // The closed box's left edge at 2.5 stops the player with its centre at x 2.
        Walk(KeyCode.RightArrow, 1);
        Assert.Equal(2, player.transform.position.x, 2);
        Assert.Same(closed, door.spriteRenderer.sprite);

        // E from x 2 is in reach; opening swaps the sprite and disables the box, so the walk
        // passes 4.5.
        Press(KeyCode.E);
        Assert.True(door.isOpen);
        Assert.Same(open, door.spriteRenderer.sprite);
        Assert.False(door.doorCollider.enabled);
        Walk(KeyCode.RightArrow, 0.6f);
        Assert.True(player.transform.position.x > 4.5f);

        // From beyond the door the trigger still keeps it in reach, and the restored box stops the
        // walk back at x 4, against its right edge at 3.5.
        Press(KeyCode.E);
        Assert.False(door.isOpen);
        Assert.Same(closed, door.spriteRenderer.sprite);
        Assert.True(door.doorCollider.enabled);
        Walk(KeyCode.LeftArrow, 1);
        Assert.Equal(4, player.transform.position.x, 2);
    }

    [Fact]
    public void NearestDoorInRangeIsHighlightedUntilThePlayerLeavesUnlessOpen()
    {
        // The player is moved directly, then one frame is stepped: 1.5 units from the door gives
        // the highlight, and 6 units gives the normal colour.
        player.transform.position = new Vector3(1.5f, 0, 0);
        Engine.Step(1f / 60);
        Assert.Equal(door.highlightColor, door.spriteRenderer.color);

        player.transform.position = new Vector3(-3, 0, 0);
        Engine.Step(1f / 60);
        Assert.Equal(door.normalColor, door.spriteRenderer.color);

        player.transform.position = new Vector3(1.5f, 0, 0);
        Engine.Step(1f / 60);
        Press(KeyCode.E);
        Assert.True(door.isOpen);
        // An open door keeps its highlight after the player leaves.
        player.transform.position = new Vector3(-3, 0, 0);
        Engine.Step(1f / 60);
        Assert.Equal(door.highlightColor, door.spriteRenderer.color);
    }
}
