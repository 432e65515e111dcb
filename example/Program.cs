// The engine host's part, done here in place of Unity: builds the scene and the prefabs that the
// scripts look up, sets the engine going, runs frames of 1/60 s and takes typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using MITETEC;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// All members are static. Build must run before Click, which looks for its target under Game.App.
/// </summary>
public static class Host
{
    /// <summary>
    /// The single step length: Run cuts any span into whole frames of this size, and Build's first
    /// frame uses it too.
    /// </summary>
    public const float Frame = 1 / 60f;

    /// <summary>
    /// Frames of each state before max, for every model's SpriteAnimator.
    /// </summary>
    private static readonly int[] FrameCount = { 2, 4, 2, 3, 1, 3 };

    public static void Main()
    {
        Build();
        Console.WriteLine("commands: click PATH, steer X (-1..1), run SECONDS, show");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Only the first space splits, so the rest of the line stays one argument, such as a
            // path for click. An empty line gives a single empty word.
            var words = line.Trim().Split(' ', 2);
            var arg = words.Length > 1 ? words[1].Trim() : "";
            float number;
            // The invariant culture makes "0.5" parse the same in every locale. When the argument
            // is missing or not a number, steer and run fall through to the unknown-command
            // branch.
            var isNumber = float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            if (words[0] == "click")
            {
                Console.WriteLine(Click(arg));
            }
            else if (words[0] == "steer" && isNumber)
            {
                // Out-of-range values are clamped rather than refused: "steer 3" sets the axis to
                // 1.
                Input.SetAxis("Horizontal", Math.Clamp(number, -1, 1));
            }
            else if (words[0] == "run" && isNumber)
            {
                Run(number);
            }
            else if (words[0] == "show")
            {
                Console.Write(Show());
            }
            else if (words[0] != "")
            {
                // Blank lines reach no branch and print nothing.
                Console.WriteLine("unknown command: " + line);
            }
        }
    }

    /// <summary>
    /// Builds the scene and the prefabs anew and runs the first frame, where Game.Start runs.
    /// </summary>
    public static Game Build()
    {
        // Runs before anything is created, so the objects made below make up the whole scene. The
        // tests call Build once for each case.
        Engine.Clear();
        var game = Node(null, "Game").gameObject.AddComponent<Game>();
        game.SpawnCurve = new AnimationCurve(new Keyframe(0, 0.3f), new Keyframe(1, 0.15f));
        // Clip names are what Engine.Played reports, which is how the tests find "AudioSource
        // back" at launch and "AudioSource woding" at game over.
        Add<AudioSource>(game.transform, "Sound").clip = new AudioClip { name = "woding" };
        Add<AudioSource>(game.transform, "Music").clip = new AudioClip { name = "back" };

        // The names and nesting below are the paths Game and the tests look up, such as
        // "Canvas/Panel/pn_fail/btn_showad". A Text under a node of the same name gives paths like
        // "Canvas/Splash/best/best".
        var canvas = Node(game.transform, "Canvas");
        var splash = Node(canvas, "Splash");
        Add<Button>(splash, "btn_start");
        Add<Button>(splash, "btn_help");
        Add<Text>(Node(splash, "best"), "best");
        Add<SortDepth>(canvas, "pn_help").order = 10;

        var panel = Node(canvas, "Panel");
        var fail = Node(panel, "pn_fail");
        Add<Button>(fail, "btn_restart");
        Add<Button>(fail, "btn_showad");
        Add<Button>(fail, "btn_home");
        Add<Text>(Node(fail, "best"), "best");
        Add<Text>(fail, "score");
        Add<Text>(fail, "score_back");
        Node(fail, "new_record");
        // Both panels start hidden, and Click refuses hidden targets.
        fail.gameObject.SetActive(false);
        var pause = Node(panel, "pn_pause");
        Add<Button>(pause, "btn_resume");
        Add<Button>(pause, "btn_home");
        pause.gameObject.SetActive(false);
        var btnPause = Add<Button>(panel, "btn_pause").transform;
        btnPause.gameObject.AddComponent<Animator>();
        Add<Text>(btnPause, "score");
        Add<Text>(btnPause, "score_back");
        Add<ParticleSystem>(canvas, "ps_celibrate");

        // These sit at the root, outside Game, so they are reached by absolute paths such as
        // "/art/ground".
        Add<Animator>(Node(null, "art"), "ground");
        Add<Animator>(null, "finishbar");
        // Prefabs are registered before Engine.Play so that they exist when Game.Start runs on the
        // first frame.
        BuildPrefabs();

        Engine.Play();
        Run(Frame);
        return game;
    }

    private static void BuildPrefabs()
    {
        // The root carries Animator and Monster but no collider; the parts that collide are the
        // child triggers made below.
        var pair = new GameObject("Pair");
        pair.AddComponent<Animator>();
        pair.AddComponent<Monster>();
        Node(pair.transform, "left");
        Node(pair.transform, "right");
        // Center first, so that a player who meets it and an inner side at once is scored. The
        // outer parts reach so far that a player anywhere on the road meets some part.
        Part(pair.transform, "center", "Center", 0, 0.6f);
        // Each box reaches x ± width/2, so the boxes abut with no gaps: center -0.3 to 0.3, inner
        // sides 0.3 to 0.8 each way, outer parts 0.8 to 3.8.
        Part(pair.transform, "inner_left", "InnerSide", -0.55f, 0.5f);
        Part(pair.transform, "inner_right", "InnerSide", 0.55f, 0.5f);
        Part(pair.transform, "outer_left", "Untagged", -2.3f, 3);
        Part(pair.transform, "outer_right", "Untagged", 2.3f, 3);
        // The key is "Prefab/" plus a name, which is also how the tests add prefabs.
        Resources.Add("Prefab/Pair", pair);

        var sprites = new List<Sprite>();
        // M002 alone gets a trigger box, 0.4 wide. The five others get SortDepth order 5 instead,
        // which the tests expect on every renderer under a pair.
        foreach (var model in new[] { "G001", "G002", "G003", "G004", "G005", "M002" })
        {
            var go = new GameObject(model);
            go.AddComponent<SpriteRenderer>();
            // All six models share one FrameCount array.
            go.AddComponent<SpriteAnimator>().FrameCout = FrameCount;
            if (model == "M002")
            {
                var box = go.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(0.4f, 1, 0.5f);
            }
            else
            {
                var depth = go.AddComponent<SortDepth>();
                depth.isUI = false;
                depth.order = 5;
            }
            // Each model gets 2+4+2+3+1+3 = 15 sprite names, 90 in all.
            for (var state = 0; state < FrameCount.Length; state++)
            {
                // Casting the index to SpriteAnimator.State writes the state's name, and D5 pads
                // the frame to five digits, so M002's run0 frame 1 becomes "M002@run0_00001".
                for (var frame = 0; frame < FrameCount[state]; frame++)
                {
                    // Blank placeholders: only the name is read.
                    sprites.Add(new Sprite { name = string.Format("{0}@{1}_{2:D5}", model, (SpriteAnimator.State)state, frame) });
                }
            }
            Resources.Add("Prefab/" + model, go);
        }
        // One pool object holds every sprite of every model.
        var pool = new GameObject("spritepool");
        pool.AddComponent<SpritePool>().Sprites = sprites;
        Resources.Add("Prefab/spritepool", pool);
    }

    /// <summary>
    /// A null parent leaves the object at the scene root.
    /// </summary>
    private static Transform Node(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.transform;
    }

    private static T Add<T>(Transform parent, string name) where T : Component
    {
        return Node(parent, name).gameObject.AddComponent<T>();
    }

    /// <summary>
    /// The tag decides the outcome in Character.OnTriggerEnter: "Center" scores a point, while
    /// InnerSide and Untagged both end the run.
    /// </summary>
    private static void Part(Transform pair, string name, string tag, float x, float width)
    {
        var part = Node(pair, name);
        part.gameObject.tag = tag;
        part.localPosition = new Vector3(x, 0, 0);
        var box = part.gameObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(width, 1, 0.5f);
    }

    /// <summary>
    /// Clicks the object at path under Game as the event system would.
    /// </summary>
    public static string Click(string path)
    {
        // The path is relative to Game's transform, so it is written "Canvas/Splash/btn_start"
        // with no leading "Game/".
        var target = Game.App.transform.Find(path);
        if (target == null)
        {
            return "no object " + path;
        }
        // activeInHierarchy is false when any parent is hidden, so a button on a hidden panel is
        // refused too.
        if (!target.gameObject.activeInHierarchy)
        {
            return path + " is hidden and can't be clicked";
        }
        var data = new PointerEventData { pointerPress = target.gameObject };
        // Every IPointerClickHandler on the object gets the same event data; EventHandler is one
        // such handler.
        foreach (var handler in target.gameObject.GetComponents<IPointerClickHandler>())
        {
            handler.OnPointerClick(data);
        }
        return "clicked " + path;
    }

    public static void Run(float seconds)
    {
        // The span is rounded to whole frames: 0.25 s gives 15 frames, and anything under half a
        // frame, or negative, gives none.
        for (var i = 0; i < Math.Round(seconds / Frame); i++)
        {
            Engine.Step(Frame);
        }
    }

    /// <summary>
    /// The screen's stand-in: each active object with what it shows, then what has played
    /// since the last show.
    /// </summary>
    public static string Show()
    {
        var screen = new StringBuilder();
        // Hidden objects, such as pooled pairs, are left out.
        foreach (var go in Engine.Objects().Where(g => g.activeInHierarchy))
        {
            var shows = new List<string>();
            var text = go.GetComponent<Text>();
            if (text != null)
            {
                shows.Add("text \"" + text.text + "\"");
            }
            var render = go.GetComponent<SpriteRenderer>();
            if (render != null && render.sprite != null)
            {
                shows.Add("sprite " + render.sprite.name + " order " + render.sortingOrder);
            }
            var canvas = go.GetComponent<Canvas>();
            if (canvas != null)
            {
                shows.Add("canvas order " + canvas.sortingOrder);
            }
            var animator = go.GetComponent<Animator>();
            if (animator != null && animator.enabled)
            {
                shows.Add("animator speed " + animator.speed);
            }
            // Positions are printed only for pairs and the player.
            if (go.GetComponent<Monster>() != null || go.GetComponent<Character>() != null)
            {
                shows.Add("at " + go.transform.position);
            }
            screen.AppendLine(Engine.PathOf(go) + (shows.Count > 0 ? ": " + string.Join(", ", shows) : ""));
        }
        // Clearing after listing makes each show report only what has played since the one before.
        Engine.Played.ForEach(p => screen.AppendLine("played: " + p));
        Engine.Played.Clear();
        return screen.ToString();
    }
}
