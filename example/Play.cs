// The start: builds in code the scene that Unity would load, and plays it from typed commands.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Play
{
    public static (GameController game, BGColourChanger sea) BuildScene()
    {
        // Without this reset, each call would add a second scene to the static object list, and
        // time and the quit flag from an earlier run would carry over.
        Engine.Reset();
        var player = new GameObject { tag = "Player" };
        player.AddComponent<Rigidbody2D>().mass = 10;
        player.AddComponent<CircleCollider2D>();
        player.AddComponent<AudioSource>();
        PlayerController pc = player.AddComponent<PlayerController>();
        pc.O2Slider = new GameObject().AddComponent<Slider>();
        pc.O2SliderFill = pc.O2Slider.gameObject.AddComponent<Image>();
        pc.O2fillColorGrad = Grad(new Color(1, 0, 0), new Color(1, 1, 0), new Color(0, 1, 0));
        pc.sufficateSound = new AudioClip { length = 2 };

        var bubble = new GameObject();
        bubble.AddComponent<Rigidbody2D>().drag = 2;
        bubble.AddComponent<CircleCollider2D>();
        bubble.AddComponent<AudioSource>().clip = new AudioClip { length = 0.5f };
        var bubbleSprite = new GameObject();
        // The sprite is a child so that Instantiate copies it with the bubble and points the
        // clone's bubbleSprite at the copy, and so that Unload removes it along with the bubble.
        bubble.children.Add(bubbleSprite);
        bubble.AddComponent<BubbleController>().bubbleSprite = bubbleSprite;
        // Out of the live list, the bubble gets no messages and no physics, so it serves only as a
        // template for copies. The shark below is handled the same way.
        Engine.Unload(bubble);

        var babyShark = new GameObject();
        Rigidbody2D sharkBody = babyShark.AddComponent<Rigidbody2D>();
        sharkBody.mass = 25;
        sharkBody.drag = 5;
        sharkBody.gravityScale = 0;
        babyShark.AddComponent<CircleCollider2D>();
        babyShark.AddComponent<AudioSource>();
        BabySharkController shark = babyShark.AddComponent<BabySharkController>();
        // This is a second AudioSource. GetComponent<AudioSource>() finds the one added above,
        // which Screen reads as the shark's song, while the bite plays through this one.
        shark.biteAuSource = babyShark.AddComponent<AudioSource>();
        shark.biteAuSource.clip = new AudioClip { length = 0.5f };
        shark.sharkSprite = babyShark.AddComponent<SpriteRenderer>();
        Engine.Unload(babyShark);

        // Gives the controller the two templates and the diver's parts. pc.gc links the diver back
        // to the controller.
        GameController game = new GameObject().AddComponent<GameController>();
        game.bubble = bubble;
        game.babyShark = babyShark;
        game.pc = pc;
        game.playerTransform = player.transform;
        game.depthText = new GameObject().AddComponent<Text>();
        game.startPanel = new GameObject();
        game.maxDepthText = game.startPanel.AddComponent<Text>();
        pc.gc = game;

        BGColourChanger sea = new GameObject().AddComponent<BGColourChanger>();
        sea.bgSprite = sea.gameObject.AddComponent<SpriteRenderer>();
        sea.oceanColourGrad = Grad(new Color(0.4f, 0.8f, 1), new Color(0, 0.1f, 0.4f), new Color(0, 0, 0));
        sea.playerTransform = player.transform;
        sea.skySpriteTransform = new GameObject().transform;
        return (game, sea);
    }

    /// <summary>
    /// Spaces the keys evenly from 0 to 1: with three colours, i / 2 gives times 0, 0.5 and 1.
    /// </summary>
    private static Gradient Grad(params Color[] colours) => new Gradient
    {
        colorKeys = colours.Select((c, i) => new GradientColorKey { color = c, time = i / (colours.Length - 1f) }).ToArray()
    };

    // Plays one typed command: false when it is not one.
    public static bool Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // For q and esc this stays at one frame, because they skip the parse below.
        float seconds = 1 / 60f;
        if (words.Length == 1 && words[0] is "q" or "esc")
        {
            // The key is held for that single frame only, since it is cleared once the frames have
            // run.
            Input.keysHeld.Add(words[0] == "q" ? KeyCode.Q : KeyCode.Escape);
        }
        else if (words.Length != 2 || words[0] is not ("wait" or "left" or "right" or "up" or "down")
            || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
            return false;
        }
        // Every accepted command sets both axes, so wait, q and esc release any direction held by
        // the previous command.
        Input.axes["Horizontal"] = words[0] == "left" ? -1 : words[0] == "right" ? 1 : 0;
        Input.axes["Vertical"] = words[0] == "down" ? -1 : words[0] == "up" ? 1 : 0;
        // Seconds become frames at 60 per second, rounded: down 2 runs 120 frames, wait 0.02 runs
        // 1, and wait 0.005 runs none.
        for (int i = 0; i < Math.Round(seconds * 60); i++) Engine.Frame();
        Input.keysHeld.Clear();
        return true;
    }

    public static void Main()
    {
        var (game, sea) = BuildScene();
        Console.WriteLine("Commands: q, esc, or wait, left, right, up or down with seconds (down 2)");
        string line;
        // Stops when a script has called Application.Quit or when standard input ends.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Run(line) ? Screen(game, sea) : $"'{line}' is not a command");
        }
        if (Application.quitRequested) Console.WriteLine("The game quits.");
    }

    private static string Screen(GameController game, BGColourChanger sea)
    {
        var bubbles = Engine.Live<BubbleController>();
        var sharks = Engine.Live<BabySharkController>();
        // Names a sound when any source of its kind is playing: the diver's own source, any live
        // bubble's source, or any live shark's bite source.
        string sounds = (game.pc.GetComponent<AudioSource>().isPlaying ? " warning" : "")
            + (bubbles.Any(b => b.GetComponent<AudioSource>().isPlaying) ? " pop" : "")
            + (sharks.Any(s => s.biteAuSource.isPlaying) ? " bite" : "");
        // DefaultIfEmpty makes this 0 when no shark is live; Max on an empty sequence would throw.
        float loudest = sharks.Select(s => s.GetComponent<AudioSource>().volume).DefaultIfEmpty().Max();
        string screen = $"{game.depthText.text}, diver at {game.playerTransform.position}, O2 {game.pc.O2Slider.value:F1}"
            + $" of {game.pc.O2Slider.maxValue} ({game.pc.O2SliderFill.color})\n{bubbles.Count} bubbles, {sharks.Count} sharks"
            + $" (loudest song {loudest:F2}), sounds:{sounds}\nsea {sea.bgSprite.color}, sky at {sea.skySpriteTransform.position}";
        // The start panel line is added only while that panel is active.
        return game.startPanel.activeSelf ? $"{screen}\nStart panel: {game.maxDepthText.text}" : screen;
    }
}
