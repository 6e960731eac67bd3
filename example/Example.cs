// The host's part, which Unity plays in the game: builds the scenes in code (there are no scene
// files), feeds input, steps frames and prints what the scripts did.
using static System.Console;
using UnityEngine;

// The intro: a click loads firstScene.
((IntroScript)Make("Intro", 0, 0, 0, "IntroScript")).firstScene = "Level 1";
Engine.Step();
Frame(0, 0, true);
WriteLine("intro: a click loads " + Application.loadedLevelName);

// Level 1: a camera with the player, two blocks, a door keyed on block A and an exit.
Engine.Reset();
var player = (PlayerScript)Make("Main Camera", 0, 0, -10, "Camera", "Collider", "AudioSource", "ParticleAnimator", "PlayerScript");
var a = (BlockMovement)Make("Block A", 0, 0, 0, "Rigidbody", "Collider", "BlockMovement");
var b = (BlockMovement)Make("Block B", 2, 2, 0, "Rigidbody", "Collider", "BlockMovement");
var door = (DoorScript)Make("Door", 5, 0, 0, "DoorScript");
player.exits = new[] { Make("Exit", -5, 0, 0, "Collider").gameObject };
player.nextScene = new[] { "Level 2" };
a.lockX = true;
a.endPosition = new Vector3(0, 2, 0);
b.lockY = b.lockZ = true;
door.keys = new[] { a.gameObject };
Engine.Step();
WriteLine("level: cursor locked " + Screen.lockCursor + "; block A frozen " + a.rigidbody.constraints);

// The beam: q and scroll down step it down, e and scroll up step it up, wrapping at 0 and 2.
foreach (string key in new[] { "q", "q", "e", "scroll up", "scroll down" })
{
    Input.scroll = key == "scroll up" ? 1 : key == "scroll down" ? -1 : 0;
    Input.keysPressed.Add(key);
    Engine.Step();
    WriteLine(key + ": beam " + player.beam + ", particles " + ((ParticleAnimator)player.GetComponent("ParticleAnimator")).colorAnimation[0]);
}

// Block A locks X, so a press with the beam on X moves it to Y, and the drag follows Y only.
Frame(0, 0, true);
WriteLine("press on A: beam " + player.beam + ", kinematic " + a.rigidbody.isKinematic + ", click sound " + player.audio.isPlaying);
Frame(1.3f, 2.04f, true);
WriteLine("drag A: at " + a.transform.position);
Frame(1.3f, 2.04f, false);
WriteLine("release A: snapped to " + a.transform.position + ", kinematic " + a.rigidbody.isKinematic);
Engine.Step();
Engine.Step();
WriteLine("door: slides down to " + door.transform.position);

// Block B locks Y and Z, so the beam moves to X; dragged into A, the contact ends the drag.
Frame(2, 2, true);
Frame(.83f, 2.3f, true);
WriteLine("press on B: beam " + player.beam + "; drag B: at " + b.transform.position);
Engine.Contact("OnCollisionEnter", b.gameObject, a.gameObject);
Frame(-1, 2, true);
WriteLine("B touches A: drag ends, B snapped to " + b.transform.position);
Frame(-1, 2, false);
WriteLine("release B: at " + b.transform.position + ", kinematic " + b.rigidbody.isKinematic);
Engine.Contact("OnTriggerEnter", player.gameObject, player.exits[0]);
WriteLine("camera enters the exit: loads " + Application.loadedLevelName);

static void Frame(float mouseX, float mouseY, bool held)
{
    Input.mousePosition = new Vector3(mouseX, mouseY, 0);
    Input.mouseHeld = held;
    Engine.Step();
}

// Returns the last component added.
static Component Make(string name, float x, float y, float z, params string[] components)
{
    var o = new GameObject(name);
    o.transform.position = new Vector3(x, y, z);
    foreach (string c in components) o.AddComponent(c);
    if (o.transform.rigidbody) o.transform.rigidbody.isKinematic = true;
    return o.GetComponent(components[components.Length - 1]);
}
