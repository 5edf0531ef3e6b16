// The game's start: builds the scene from src/'s scripts on the Unity stand-in in stubs/, as the
// editor's play mode would load it, and plays it from commands read one a line (see README.md).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main builds one scene, steps one frame, then hands each non-blank input line to Run; after that
/// first frame, frames advance only on press and wait, so hold, release, call, select and show all
/// act between frames.
/// </summary>
public static class Program
{
    /// <summary>
    /// A layer becomes a mask by shifting 1 left by it: ground 8 gives 256 and interactable 9 gives
    /// 512, which is the form Physics2D tests with (layerMask &amp; (1 &lt;&lt; layer)).
    /// </summary>
    const int GroundLayer = 8;
    const int InteractableLayer = 9;
    /// <summary>
    /// A wait divides by this and rounds to whole frames: wait 0.5 runs 30 steps, and wait 0.01
    /// rounds 0.6 up to one step.
    /// </summary>
    const float FrameTime = 1f / 60;

    // Prefabs stay under this inactive object, out of play, until a spawner clones them.
    static Transform prefabs;

    public static void Main(string[] args)
    {
        // Only the first argument is checked; any other value, or none, builds the full scene.
        if (args.Length > 0 && args[0] == "dialogue-test")
        {
            BuildDialogueTest();
        }
        else
        {
            BuildScene();
        }
        // Play mode runs the first frame at once: each script starts.
        Engine.Step(FrameTime);

        string line;
        // Reads until the end of input, where ReadLine gives null and the program ends.
        while ((line = Console.ReadLine()) != null)
        {
            // Splits on single spaces only and drops the empty pieces that repeated spaces leave;
            // a blank line gives no words and is skipped, so Run can always read words[0].
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0)
            {
                Run(words);
            }
        }
    }

    static void Run(string[] words)
    {
        switch (words[0])
        {
            case "press":
                // ToArray parses every word, so each bad key is printed, and one bad key cancels
                // the whole press and its frame. A bare press has no keys, All is true on an empty
                // array, so it presses nothing and just steps one frame.
                KeyCode[] keys = words.Skip(1).Select(ParseKey).ToArray();
                if (keys.All(key => key != KeyCode.None))
                {
                    Input.Press(keys);
                    Engine.Step(FrameTime);
                }
                break;
            case "hold":
            case "release":
                // A missing second word reaches ParseKey as null; TryParse fails on it, so the key
                // is reported as unknown and nothing is held or released. Neither command steps a
                // frame.
                KeyCode held = ParseKey(words.ElementAtOrDefault(1));
                if (held != KeyCode.None && words[0] == "hold")
                {
                    Input.Hold(held);
                }
                else if (held != KeyCode.None)
                {
                    Input.Release(held);
                }
                break;
            case "wait":
                // A missing or unreadable number leaves seconds at 0, and a negative one rounds to
                // 0 or below, so no frame runs; the invariant culture makes 1.5 parse the same on
                // any system.
                float.TryParse(words.ElementAtOrDefault(1), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds);
                for (int frame = 0; frame < Math.Round(seconds / FrameTime); frame++)
                {
                    Engine.Step(FrameTime);
                }
                break;
            case "call":
                // Find reports an unknown name and returns null, which Call then ignores, so a bad
                // object name is printed only once.
                Call(Find(words.ElementAtOrDefault(1)), words.ElementAtOrDefault(2));
                break;
            case "select":
                TMP_Dropdown dropdown = Find(words.ElementAtOrDefault(1))?.GetComponent<TMP_Dropdown>();
                // The dropdown must sit on the named object itself, not on a child; the index is
                // assigned as given, with no range check here.
                if (dropdown != null && int.TryParse(words.ElementAtOrDefault(2), out int value))
                {
                    dropdown.value = value;
                }
                else
                {
                    Console.WriteLine("no dropdown or value: " + string.Join(" ", words.Skip(1)));
                }
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    /// <summary>
    /// Accepts a KeyCode member name in any letter case. TryParse alone would also take numbers, so
    /// IsDefined drops numbers that name no member, and the digit check drops numeric text even
    /// when it matches a member's value. The name None parses to KeyCode.None, which callers treat
    /// as a failure, but no message is printed for it.
    /// </summary>
    static KeyCode ParseKey(string name)
    {
        if (Enum.TryParse(name, true, out KeyCode key) && Enum.IsDefined(key) && !char.IsDigit(name[0]))
        {
            return key;
        }
        Console.WriteLine("unknown key: " + name);
        return KeyCode.None;
    }

    static GameObject Find(string name)
    {
        // Matches the exact, case-sensitive name, inactive objects and prefabs included, and takes
        // the first in creation order. Clones from Instantiate carry a (Clone) suffix, so a plain
        // prefab name finds the prefab under the inactive holder, not a clone.
        GameObject found = Engine.objects.FirstOrDefault(obj => obj.name == name);
        if (found == null)
        {
            Console.WriteLine("unknown object: " + name);
        }
        return found;
    }

    // As a UI button, a scene event or a context menu calls a method of a script.
    static void Call(GameObject obj, string methodName)
    {
        if (obj == null)
        {
            return;
        }
        // Components are tried in the order they were added, disabled scripts and inactive objects
        // included, and only the first matching method runs.
        foreach (MonoBehaviour behaviour in obj.GetComponents<MonoBehaviour>())
        {
            // Without binding flags, GetMethod finds only public methods, instance or static, and
            // Type.EmptyTypes limits it to methods with no parameters. A null name becomes an
            // empty one, which matches nothing and falls through to the message.
            MethodInfo method = behaviour.GetType().GetMethod(methodName ?? "", Type.EmptyTypes);
            if (method != null)
            {
                method.Invoke(behaviour, null);
                return;
            }
        }
        Console.WriteLine("no method " + methodName + " on " + obj.name);
    }

    /// <summary>
    /// Prints each active object that shows something; a spawner's children are counted.
    /// </summary>
    static void Show()
    {
        foreach (GameObject obj in Engine.objects)
        {
            Transform parent = obj.transform.parent;
            // Skips objects that are inactive themselves or under an inactive parent, which hides
            // every prefab under the holder. Direct children of a spawner are skipped too; they
            // appear only in the spawner's count.
            if (!obj.activeInHierarchy || (parent != null && IsSpawner(parent.gameObject)))
            {
                continue;
            }
            // Sprites are listed whatever their state. Images and texts are listed only when
            // enabled, and texts only when not empty. Dropdowns are always listed, and colliders
            // only when enabled. Line breaks in text print as a slash.
            var shown = obj.GetComponents<SpriteRenderer>().Select(r => $"sprite {r.sprite?.name ?? "blank"} {r.color}")
                .Concat(obj.GetComponents<Image>().Where(i => i.enabled).Select(i => $"image {i.sprite?.name ?? "blank"} {i.color}"))
                .Concat(obj.GetComponents<TextMeshProUGUI>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)).Select(t => $"text \"{t.text.Replace("\n", " / ")}\""))
                .Concat(obj.GetComponents<TMP_Dropdown>().Select(d => $"dropdown value {d.value}"))
                .Concat(obj.GetComponents<BoxCollider2D>().Where(c => c.enabled).Select(c => (c.isTrigger ? "trigger " : "collider ") + c.size))
                .Concat(IsSpawner(obj) ? new[] { obj.transform.childCount + " spawned" } : new string[0]);
            // An object with none of these, such as an empty panel, prints no line. The ground,
            // for one, prints as Ground at (40.00, -1.00): collider (200.00, 1.00), with the
            // decimal mark of the current culture.
            if (shown.Any())
            {
                Console.WriteLine($"{obj.name} at {(Vector2)obj.transform.position}: {string.Join("; ", shown)}");
            }
        }
    }

    static bool IsSpawner(GameObject obj)
    {
        // A spawner is recognised by any of the three spawner scripts, enabled or not.
        return obj.GetComponent<NatureSpawner>() != null || obj.GetComponent<AdvancedNatureSpawner>() != null || obj.GetComponent<GrassSpawner>() != null;
    }

    static GameObject Make(string name, float x, float y, Transform parent = null)
    {
        GameObject obj = new GameObject(name);
        // The parent is set before the position, and the parent setter keeps the world position,
        // so x and y are world coordinates: a child made at 0, 0 sits at the world origin whatever
        // its parent's position.
        obj.transform.parent = parent;
        obj.transform.position = new Vector3(x, y, 0);
        return obj;
    }

    static SpriteRenderer Sprite(GameObject obj, string spriteName)
    {
        SpriteRenderer renderer = obj.AddComponent<SpriteRenderer>();
        renderer.sprite = new Sprite(spriteName);
        return renderer;
    }

    static BoxCollider2D Box(GameObject obj, float width, float height, bool isTrigger)
    {
        BoxCollider2D box = obj.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = isTrigger;
        return box;
    }

    static Image Image(string name, Transform parent, Color color)
    {
        Image image = Make(name, 0, 0, parent).AddComponent<Image>();
        image.color = color;
        return image;
    }

    static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        TextMeshProUGUI label = Make(name, 0, 0, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    static GameObject Prefab(string name)
    {
        // Uses the prefabs holder, so BuildScene must set it before any call here. Until then
        // prefabs is null, and the prefab would be an active, top-level object in play.
        GameObject prefab = Make(name, 0, 0, prefabs);
        Sprite(prefab, name);
        return prefab;
    }

    static DialogueManager BuildDialogueUI()
    {
        DialogueManager manager = Make("DialogueUI", 0, 0).AddComponent<DialogueManager>();
        // The panel hangs under the manager, and the portrait and both texts hang under the panel,
        // so switching the panel off also makes them inactive in the hierarchy.
        manager.dialoguePanel = Make("DialoguePanel", 0, 0, manager.transform);
        manager.speakerImage = Image("SpeakerImage", manager.dialoguePanel.transform, Color.white);
        manager.dialogueText = Text("DialogueText", manager.dialoguePanel.transform);
        manager.speakerNameText = Text("SpeakerName", manager.dialoguePanel.transform);
        return manager;
    }

    static Dialogue SpiritDialogue()
    {
        // Each call builds a separate Dialogue, so the NPC and the test scene never share one. The
        // second line leaves speakerSprite unset.
        Dialogue dialogue = ScriptableObject.CreateInstance<Dialogue>();
        dialogue.dialogueLines.Add(new DialogueLine { speakerName = "Дух", speakerSprite = new Sprite("spirit_portrait"), text = "Я давно жду тебя. Ложись спать, и сны покажут тебе дорогу." });
        dialogue.dialogueLines.Add(new DialogueLine { speakerName = "Девочка", text = "Хорошо. Я попробую." });
        return dialogue;
    }

    static void BuildDialogueTest()
    {
        // This scene has only the dialogue UI and the test script: no player, no ground and no
        // prefab holder, so prefabs stays null.
        TestDialogue test = Make("TestDialogue", 0, 0).AddComponent<TestDialogue>();
        test.dialogueManager = BuildDialogueUI();
        test.testDialogue = SpiritDialogue();
    }

    static void BuildScene()
    {
        // The holder is made and switched off first, so every prefab made below sits under an
        // inactive parent, which physics queries, FindObjectOfType and Show all skip. Instantiate
        // copies only the prefab's own active flag and gives the clone no parent, so a clone is
        // active.
        GameObject holder = Make("Prefabs", 0, 0);
        holder.SetActive(false);
        prefabs = holder.transform;

        PrologueManager prologue = Make("Prologue", 0, 0).AddComponent<PrologueManager>();
        prologue.prologuePanel = Make("ProloguePanel", 0, 0, prologue.transform);
        prologue.fadeImage = Image("PrologueFade", prologue.transform, Color.black);
        prologue.prologueText = Text("PrologueText", prologue.prologuePanel.transform);
        prologue.continueText = Text("PrologueContinue", prologue.prologuePanel.transform, "Нажмите T");

        BuildDialogueUI();

        // The ground box spans x from -60 to 140, with its top at y -0.5. The player, the props
        // and all three spawners, at x 35, 65 and 95, lie inside that span.
        GameObject ground = Make("Ground", 40, -1);
        ground.layer = GroundLayer;
        Box(ground, 200, 1, false);

        GameObject player = Make("Player", 0, 0);
        player.tag = "Player";
        player.AddComponent<Rigidbody2D>();
        // The 1 by 1 box centred at y 0 has its bottom at -0.5, exactly on the ground's top.
        // Physics2D counts boxes that share no more than its skin as touching, so the player
        // starts resting, not overlapping.
        Box(player, 1, 1, false);
        player.AddComponent<Animator>();
        Sprite(player, "girl");
        PlayerMove move = player.AddComponent<PlayerMove>();
        move.groundLayer = 1 << GroundLayer;
        move.interactableLayer = 1 << InteractableLayer;

        GameObject ladder = Make("Ladder", -4, 2.5f);
        ladder.tag = "Ladder";
        // The trigger spans x from -4.5 to -3.5 and y from -0.5 to 5.5. It stays on the default
        // layer 0, but Physics2D checks triggers on all layers, so the player's body still gets
        // OnTriggerEnter2D for it.
        Box(ladder, 1, 6, true);
        Sprite(ladder, "ladder");

        // The blocking collider is switched off when the door opens; the trigger keeps the door
        // within reach so that it can be closed again.
        GameObject doorObject = Make("Door", 8, 1);
        // Both boxes have the same size. The solid one is added first and stored in doorCollider,
        // and the closed sprite is read back from the renderer, so the script holds the very
        // Sprite it started with.
        doorObject.layer = InteractableLayer;
        Door door = doorObject.AddComponent<Door>();
        door.doorCollider = Box(doorObject, 1, 3, false);
        Box(doorObject, 1, 3, true);
        door.spriteRenderer = Sprite(doorObject, "door_closed");
        door.closedSprite = door.spriteRenderer.sprite;
        door.openSprite = new Sprite("door_open");

        GameObject spirit = Make("Spirit", 13, 0.5f);
        spirit.layer = InteractableLayer;
        // The spirit has only a trigger, so the player walks through it; its layer puts it within
        // masks built from InteractableLayer.
        Box(spirit, 1, 2, true);
        NPC npc = spirit.AddComponent<NPC>();
        npc.spriteRenderer = Sprite(spirit, "spirit");
        npc.dialogue = SpiritDialogue();

        // The sleep panel is a top-level object, not a child of the bed. Its fade image stays
        // active, while the dream picture and both texts start switched off.
        GameObject sleepPanel = Make("SleepPanel", 0, 0);
        BedSleep bed = Make("Bed", 18, 0).AddComponent<BedSleep>();
        Sprite(bed.gameObject, "bed");
        bed.sleepPanel = sleepPanel;
        bed.fadeImage = Image("SleepFade", sleepPanel.transform, Color.black);
        bed.dreamImage = Image("DreamImage", sleepPanel.transform, Color.white);
        bed.dreamText = Text("DreamText", sleepPanel.transform);
        bed.continueText = Text("DreamContinue", sleepPanel.transform, "Нажмите T");
        bed.dreamImage.gameObject.SetActive(false);
        bed.dreamText.gameObject.SetActive(false);
        bed.continueText.gameObject.SetActive(false);
        bed.dreams = new[]
        {
            new DreamData { dreamName = "Дом", dreamImage = new Sprite("dream_house"), dreamText = "Тебе снится пустой дом. Где-то плачет ребёнок." },
            new DreamData { dreamName = "Школа", dreamImage = new Sprite("dream_school"), dreamText = "Тебе снится школа. Все смотрят на тебя и молчат." },
            new DreamData { dreamName = "Мама", dreamImage = new Sprite("dream_mother"), dreamText = "Тебе снится мама. Она наконец слышит тебя." }
        };

        NatureSpawner nature = Make("Nature", 35, 0).AddComponent<NatureSpawner>();
        // Every spawner prefab comes from Prefab, so it is made under the inactive holder and its
        // sprite carries its own name.
        nature.prefabs = new[] { Prefab("Tree"), Prefab("Bush"), Prefab("Rock") };
        nature.groundLayer = 1 << GroundLayer;

        AdvancedNatureSpawner advanced = Make("AdvancedNature", 65, 0).AddComponent<AdvancedNatureSpawner>();
        advanced.prefabs = new[] { Prefab("Pine"), Prefab("Stone") };
        advanced.groundLayer = 1 << GroundLayer;

        GrassSpawner grass = Make("Grass", 95, 0).AddComponent<GrassSpawner>();
        grass.grassPrefab = Prefab("GrassBlade");
        grass.groundLayer = 1 << GroundLayer;

        GameObject dropdownObject = Make("Dropdown", 0, 0);
        DropdownSample sample = dropdownObject.AddComponent<DropdownSample>();
        TMP_Dropdown withPlaceholder = Make("DropdownWithPlaceholder", 0, 0, dropdownObject.transform).AddComponent<TMP_Dropdown>();
        withPlaceholder.value = -1;
        // The sample's fields are private, so they are filled by reflection; each string must
        // match a field name exactly.
        SetField(sample, "text", Text("DropdownResult", dropdownObject.transform));
        SetField(sample, "dropdownWithoutPlaceholder", Make("DropdownWithoutPlaceholder", 0, 0, dropdownObject.transform).AddComponent<TMP_Dropdown>());
        SetField(sample, "dropdownWithPlaceholder", withPlaceholder);
    }

    // As the Inspector sets a script's serialized private field.
    static void SetField(object target, string field, object value)
    {
        // GetField finds only a non-public instance field of the target's own class. A name that
        // matches none gives null, and SetValue then throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
