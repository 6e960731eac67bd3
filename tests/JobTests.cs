/*
 * Drives the game's scripts through the stub engine under xUnit. The constructor resets the shared
 * static scene and builds a camera object that carries the player script, with a particle object
 * parented under it; each test then adds its own blocks, doors or exits. A test sets Input and
 * calls Engine.Step for each frame, or sends contacts with Engine.Contact, then asserts on
 * positions, the beam index, colors, level names or printed output. Positions are compared as
 * Vector3.ToString text, which rounds to two decimals.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is static, so the tests run one at a time, each in a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    readonly PlayerScript player;
    readonly ParticleAnimator particles;

    public JobTests()
    {
        Engine.Reset();
        player = (PlayerScript)Make("Camera", 0, -10, "Camera", "Collider", "AudioSource", "PlayerScript");
        particles = (ParticleAnimator)Make("Particles", 0, -10, "ParticleAnimator");
        // Putting the particles under the camera's transform lets the stub's
        // GetComponentInChildren, which walks objects under a transform, reach them from the
        // player.
        particles.transform.parent = player.transform;
    }

    /// <summary>
    /// Every object sits at y 0; the return value is the last component named, as in the example
    /// host.
    /// </summary>
    static Component Make(string name, float x, float z, params string[] components)
    {
        var o = new GameObject(name);
        o.transform.position = new Vector3(x, 0, z);
        foreach (string c in components) o.AddComponent(c);
        return o.GetComponent(components[components.Length - 1]);
    }

    static BlockMovement Block(float x)
    {
        var block = (BlockMovement)Make("Block", x, 0, "Rigidbody", "Collider", "BlockMovement");
        // Blocks start kinematic; the drag tests expect a press to clear this and a release to set
        // it again.
        block.rigidbody.isKinematic = true;
        return block;
    }

    static void Frame(float mouseX, float mouseY, bool held)
    {
        Input.mousePosition = new Vector3(mouseX, mouseY, 0);
        Input.mouseHeld = held;
        Engine.Step();
    }

    [Fact]
    public void IntroClickLoadsFirstScene()
    {
        ((IntroScript)Make("Intro", 0, 0, "IntroScript")).firstScene = "Level 1";
        // The first Step runs Awake and Start on each new behaviour, before any click.
        Engine.Step();
        Assert.Null(Application.loadedLevelName);
        // The mouse was up on the last step, so this frame counts as a button-down.
        Frame(0, 0, true);
        Assert.Equal("Level 1", Application.loadedLevelName);
    }

    [Fact]
    public void PlayerViewLocksCursorStepsAndWrapsBeamAndPlaysClick()
    {
        Screen.lockCursor = false;
        Engine.Step();
        Assert.True(Screen.lockCursor);
        // Each row is a key, a scroll amount and the beam expected after that frame: q takes 0 to
        // 2, e takes 2 back to 0, and scroll +1 then -1 go to 1 and back; an empty key stands for
        // no key.
        foreach (var (key, scroll, beam) in new[] { ("q", 0f, 0), ("q", 0f, 2), ("e", 0f, 0), ("", 1f, 1), ("", -1f, 0) })
        {
            Input.keysPressed.Add(key);
            Input.scroll = scroll;
            Engine.Step();
            Assert.Equal(beam, player.beam);
            Assert.All(particles.colorAnimation, c => Assert.Equal(player.colors[beam], c));
        }
        Assert.False(player.audio.isPlaying);
        // The ray starts inside the camera's own box and hits nothing, so the click sound is
        // expected without a hit.
        Frame(0, 0, true);
        Assert.True(player.audio.isPlaying);
    }

    [Fact]
    public void EnteringAnExitLoadsItsNextSceneAndOtherCollidersNothing()
    {
        player.exits = new[] { Make("Exit 1", 3, 0, "Collider").gameObject, Make("Exit 2", 4, 0, "Collider").gameObject };
        player.nextScene = new[] { "Level 2", "Level 3" };
        // A collider missing from exits loads nothing; an exit's index picks its entry in
        // nextScene.
        Engine.Contact("OnTriggerEnter", player.gameObject, Make("Other", 5, 0, "Collider").gameObject);
        Assert.Null(Application.loadedLevelName);
        Engine.Contact("OnTriggerEnter", player.gameObject, player.exits[1]);
        Assert.Equal("Level 3", Application.loadedLevelName);
    }

    [Fact]
    public void BlockDragsAlongBeamAxisOnlyAndSnapsOnRelease()
    {
        BlockMovement block = Block(0);
        Block(5);
        block.lockX = true;
        player.beam = 0;
        Engine.Step();
        // The ray from (0, 0, -10) along +Z hits the block at the origin; the block at x 5 lies
        // outside its path.
        Frame(0, 0, true);
        Assert.False(block.rigidbody.isKinematic);
        Assert.Equal(1, player.beam);
        Assert.Equal(player.colors[1], particles.colorAnimation[0]);
        // The beam is now on Y, so x 1.3 is ignored and y 2.04 is followed.
        Frame(1.3f, 2.04f, true);
        Assert.Equal("(0.00, 2.04, 0.00)", block.transform.position.ToString());
        Assert.Equal(block.drag, block.rigidbody.drag);
        Frame(1.3f, 2.04f, false);
        // The expected 2.00 matches rounding 2.04 to the nearest tenth.
        Assert.Equal("(0.00, 2.00, 0.00)", block.transform.position.ToString());
        Assert.True(block.rigidbody.isKinematic);
        Assert.Equal(0, block.rigidbody.drag);
    }

    [Fact]
    public void ContactEndsDragSnapsStaysBackAndExitMakesSafe()
    {
        GameObject a = Block(0).gameObject;
        BlockMovement b = Block(2);
        string At() => b.transform.position.ToString();
        player.beam = 0;
        Engine.Step();
        Frame(2, 0, true);
        Frame(.83f, 0, true);
        Engine.Contact("OnCollisionEnter", b.gameObject, a);
        Frame(-1, 0, true);
        // The contact ends the drag, so the frame at -1 leaves B where it stopped, snapped from
        // 0.83 to 0.80.
        Assert.Equal("(0.80, 0.00, 0.00)", At());
        Engine.Contact("OnCollisionStay", b.gameObject, a);
        Assert.Equal("(0.80, 0.00, 0.00)", At());
        Engine.Contact("OnCollisionStay", b.gameObject, a);
        // The first Stay leaves B in place; the second is expected to return it to x 2, where the
        // press began.
        Assert.Equal("(2.00, 0.00, 0.00)", At());
        Engine.Contact("OnCollisionExit", b.gameObject, a);
        Frame(-1, 0, false);
        Frame(2, 0, true);
        Frame(3, 0, true);
        // After the exit and a new press, B drags freely to x 3.
        Assert.Equal("(3.00, 0.00, 0.00)", At());
    }

    [Fact]
    public void StartFreezesLockedPositionAxesAndAllRotation()
    {
        BlockMovement block = Block(0);
        block.lockX = block.lockZ = true;
        Engine.Step();
        Assert.Equal(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX
            | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ, block.rigidbody.constraints);
    }

    [Fact]
    public void ContactWithAnIgnoredObjectChangesNothing()
    {
        BlockMovement block = Block(.83f);
        GameObject ignored = Make("Ignored", 1, 0, "Collider").gameObject;
        block.ignoreCollisions = new[] { ignored };
        Engine.Step();
        foreach (string message in new[] { "OnCollisionEnter", "OnCollisionStay", "OnCollisionStay" })
            Engine.Contact(message, block.gameObject, ignored);
        // Calling the handler directly bypasses Engine.Contact's ignored-pair check, so the block
        // itself must skip the ignored object.
        block.OnCollisionEnter(new Collision { gameObject = ignored });
        Assert.Equal("(0.83, 0.00, 0.00)", block.transform.position.ToString());
    }

    [Fact]
    public void DoorSlidesWhileEveryKeyIsWithinOneOfItsEnd()
    {
        BlockMovement key = Block(0);
        var door = (DoorScript)Make("Door", 5, 0, "DoorScript");
        door.keys = new[] { key.gameObject };
        // print output is captured in a StringWriter and stdout restored before asserting.
        TextWriter stdout = Console.Out, output = new StringWriter();
        Console.SetOut(output);
        foreach (float x in new[] { 0, 1, 1.5f })
        {
            key.transform.position = new Vector3(x, 0, 0);
            Engine.Step();
        }
        Console.SetOut(stdout);
        // The y of -0.20 reflects two sliding frames, with the key at x 0 and x 1; at 1.5 the key
        // prints the "bad" line instead.
        Assert.Equal("(5.00, -0.20, 0.00)", door.transform.position.ToString());
        Assert.StartsWith("bad Block current (1.50, 0.00, 0.00)", output.ToString());
    }

    [Fact]
    public void ChangeRayStepsOffTwoLockedAxes()
    {
        BlockMovement block = Block(0);
        // Each row locks two axes and expects the beam moved to the free one: X and Y locked take
        // beam 0 to 2.
        foreach (var (x, y, z, from, to) in new[] { (true, true, false, 0, 2), (false, true, true, 1, 0), (true, false, true, 2, 1) })
        {
            block.lockX = x; block.lockY = y; block.lockZ = z;
            player.beam = from;
            block.changeRay();
            Assert.Equal(to, player.beam);
        }
    }

    [Fact]
    public void RoundNumSnapsNegativesToTheNearestStep()
    {
        BlockMovement block = Block(0);
        // The final argument compares to four decimal places.
        Assert.Equal(-.3f, block.RoundNum(-.26f), 4);
        Assert.Equal(-.2f, block.RoundNum(-.24f), 4);
        Assert.Equal(.3f, block.RoundNum(.26f), 4);
    }
}
