// The host: a short console program that plays the Unity player's part for the game's scripts.
// It builds the three scenes (MainMenu, tutorial and Bar) as the scene files would, wiring in what
// the Inspector would, loads MainMenu, then reads typed commands, one a line, runs frames on the
// engine stand-in in stubs/ and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Each frame lasts a thirtieth of a second, so wait 1 runs 30 frames and wait 0.5 runs 15.
    /// </summary>
    const float FrameLength = 1 / 30f;
    /// <summary>
    /// Orange emission that every spawn arrow starts with. Show calls an arrow lit only when its
    /// emission equals this colour times 1.2 exactly, because the stub's Color comparison has no
    /// tolerance.
    /// </summary>
    static readonly Color arrowColor = new Color(1, 0.5f, 0);
    /// <summary>
    /// Stands in for UI buttons. Each key is a bare object named after a game method, and its value
    /// makes that call with the click's optional number. Each scene builder clears the dictionary
    /// first, so only the loaded scene's buttons remain.
    /// </summary>
    static readonly Dictionary<GameObject, Action<int>> buttons = new Dictionary<GameObject, Action<int>>();

    static void Main()
    {
        var quit = false;
        // The flag is checked before each read, so after Application.quitting fires the loop ends
        // once the current command is done; end of input also ends it.
        Application.quitting += () => quit = true;
        Open("MainMenu");
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // A failing command, such as wait with no number or aim at an unknown name, only
            // prints its message, and the next line is then read.
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Registers the scenes and starts afresh in the named one.
    /// </summary>
    public static void Open(string scene)
    {
        SceneManager.Register("MainMenu", BuildMainMenu);
        SceneManager.Register("tutorial", () => BuildLevel(true));
        SceneManager.Register("Bar", () => BuildLevel(false));
        // Destroys every object, kept ones too, and drops queued coroutines and input, so nothing
        // of an earlier run reaches the new scene.
        Engine.Reset();
        SceneManager.LoadScene(scene);
        // This zero-length frame carries out the load: the pending scene is built and its scripts
        // are started without moving Time.time forward.
        Engine.RunFrame(0);
    }

    public static void Run(string line)
    {
        // A blank line gives no words, so FirstOrDefault is null and nothing happens.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case null:
                break;
            case "wait":
                // The frame count is seconds divided by the frame length, rounded: wait 1 gives
                // 30, wait 0.01 gives round(0.3) = 0, and a negative time runs none.
                for (int i = 0; i < Math.Round(float.Parse(words[1]) / FrameLength); i++)
                {
                    Engine.RunFrame(FrameLength);
                }
                break;
            // The mouse, shake, down and up commands only change input and run no frame. Scripts
            // see the change in the next frame, such as one run by wait.
            case "mouse":
                Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
                break;
            case "aim":
                var name = string.Join(" ", words.Skip(1));
                var target = GameObject.Find(name) ?? throw new ArgumentException("nothing named " + name);
                var point = Camera.main.WorldToScreenPoint(target.transform.position);
                // A z of 0 or less means the object is behind the camera; x and y must lie within
                // the screen's pixels.
                if (point.z <= 0 || point.x < 0 || point.x >= Screen.width || point.y < 0 || point.y >= Screen.height)
                {
                    throw new ArgumentException(name + " is not in view");
                }
                // Truncated to whole pixels: a point at (400.7, 300.2) puts the pointer at 400
                // 300.
                Input.mousePosition = new Vector3((int)point.x, (int)point.y, 0);
                Console.WriteLine("pointer at " + (int)point.x + " " + (int)point.y);
                break;
            case "shake":
                Input.SetAxis("Mouse X", float.Parse(words[1]));
                Input.SetAxis("Mouse Y", float.Parse(words[2]));
                break;
            case "down":
            case "up":
                Input.SetMouseButton(int.Parse(words[1]), words[0] == "down");
                break;
            case "key":
                // A frame runs at once, so this frame's Update sees the key.
                Input.PressKey(words[1]);
                Engine.RunFrame(FrameLength);
                break;
            case "click":
                // Takes the first registered button that is not destroyed (a destroyed object
                // compares equal to null), is active in the hierarchy and has the name. Both
                // tutorial panels hold a button named OnClick, so the one on the active panel is
                // clicked.
                var button = buttons.Keys.FirstOrDefault(b => b != null && b.activeInHierarchy && b.name == words[1]) ?? throw new ArgumentException("no " + words[1] + " button on screen");
                // The optional number defaults to 0, and only MoveTo uses it: click MoveTo 2 calls
                // gameplay.MoveTo(2).
                buttons[button](words.Length > 2 ? int.Parse(words[2]) : 0);
                Engine.RunFrame(FrameLength);
                break;
            case "show":
                Show();
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
    }

    static void Show()
    {
        var scene = SceneManager.GetActiveScene();
        Console.WriteLine("scene " + scene.name + ", level " + ScManager.Instance.GetDifficultyLevel());
        // First throws when no root object is named Canvas; every builder here makes one.
        var canvas = scene.GetRootGameObjects().First(o => o.name == "Canvas");
        // Lists only the canvas's direct children with their own flag on, that is, its screens and
        // meters. The canvas itself is left out, because its parent is not itself.
        Console.WriteLine("on screen: " + string.Join(", ", Tree(canvas).Where(o => o.transform.parent == canvas.transform && o.activeSelf).Select(o => o.name)));
        // The walk starts at the canvas, but objects inside hidden screens are skipped because
        // they are not active in the hierarchy.
        foreach (var o in Tree(canvas).Where(o => o.activeInHierarchy))
        {
            if (o.GetComponent<Text>() is Text text)
            {
                Console.WriteLine("  " + o.name + ": \"" + text.text + "\"");
            }
            if (o.GetComponent<Slider>() is Slider slider)
            {
                Console.WriteLine($"  {o.name}: {slider.value:0.#} of {slider.maxValue}");
            }
            if (o.GetComponent<Image>() is Image image)
            {
                // The parent's name is printed too, because each intro target has parts with the
                // same six names, as in Target2 Hair.
                Console.WriteLine($"  {o.transform.parent.gameObject.name} {o.name}: {image.sprite?.name} {image.color}");
            }
            if (buttons.ContainsKey(o))
            {
                Console.WriteLine("  button " + o.name);
            }
        }
        // The main menu builds no Gameplay, so when there is no instance the player, arrows, NPCs
        // and lights are not printed.
        if (Gameplay.Instance == null)
        {
            return;
        }
        var player = Gameplay.Instance.thePlayer.transform;
        Console.WriteLine($"player at {player.position}, heading {player.eulerAngles.y:0}");
        foreach (var point in Object.FindObjectsOfType<SpawnPoint>())
        {
            var lit = point.GetComponent<MeshRenderer>().material.GetColor("_EmissionColor") == arrowColor * 1.2f;
            Console.WriteLine("arrow " + point.gameObject.name + " at " + point.transform.position + (lit ? ", lit" : ""));
        }
        foreach (var npc in Object.FindObjectsOfType<NPC>())
        {
            var state = npc.highlight2.gameObject.activeSelf ? ", waved over" : npc.highlight.gameObject.activeSelf ? ", lit" : "";
            var parts = npc.GetComponentsInChildren<SpriteRenderer>().Select(r => r.sprite.name + " " + r.color);
            Console.WriteLine($"{npc.gameObject.name} at {npc.transform.position}, {(npc.transform.position - player.position).magnitude:0.0} away{state}: {string.Join(", ", parts)}");
        }
        var lights = Object.FindObjectsOfType<Light>();
        if (lights.Length > 0)
        {
            Console.WriteLine("lights: " + string.Join(", ", lights.Select(l => l.intensity.ToString("0.00"))));
        }
    }

    static void BuildMainMenu()
    {
        buttons.Clear();
        new GameObject("ScManager").AddComponent<ScManager>();
        var menu = new GameObject("MainMenu").AddComponent<MainMenuScript>();
        Button(new GameObject("Canvas"), "OpenTutorial", n => menu.OpenTutorial());
    }

    /// <summary>
    /// The tutorial and Bar share one club; the tutorial adds its guide, panels and lights.
    /// </summary>
    static void BuildLevel(bool tutorial)
    {
        buttons.Clear();
        new GameObject("ScManager").AddComponent<ScManager>();
        new GameObject("AudioManager").AddComponent<AudioManager>();

        var canvas = new GameObject("Canvas");
        var explanation = Child(canvas, "ExplanationScreen");
        var intro = Child(canvas, "IntroScreen");
        // Builds three intro targets with six Image parts each, all hidden until game scripts show
        // them. The list must fit the field's type, or Set throws ArgumentException.
        var targets = Enumerable.Range(1, 3).Select(i => Child(intro, "Target" + i)).ToList();
        foreach (var target in targets)
        {
            foreach (var part in new[] { "Body", "Dress", "Mouth", "Nose", "Hair", "Eyes" })
            {
                Child(target, part).AddComponent<Image>();
            }
            target.SetActive(false);
        }
        var dead = Child(canvas, "DeadScreen");
        var win = Child(canvas, "WinScreen");
        var anxietyMeter = Child(canvas, "AnxietyMeter").AddComponent<Slider>();
        anxietyMeter.maxValue = 100;

        var manager = new GameObject("GameManager");
        var gameplay = manager.AddComponent<Gameplay>();
        var score = manager.AddComponent<ScoreManager>();
        var generator = manager.AddComponent<CharacterGenerator>();
        manager.AddComponent<AudioSource>();
        gameplay.isTutorial = tutorial;
        Set(gameplay, "explanationScreen", explanation);
        Set(gameplay, "introScreen", intro);
        Set(gameplay, "introScreenTargets", targets);
        Set(score, "DeadScreen", dead);
        Set(score, "WinScreen", win);
        Set(score, "nextLvlText", Child(win, "NextLevelText").AddComponent<Text>());
        score.anxietyMeter = anxietyMeter;
        score.pointsMeter = Child(canvas, "PointsMeter").AddComponent<Slider>();
        generator.disappearParticles = Particles("DisappearParticles");
        generator.highlightParticles = Particles("HighlightParticles");
        generator.highlightParticles2 = Particles("HighlightParticles2");
        Button(explanation, "StartIntro", n => gameplay.StartIntro());
        Button(intro, "BeginGame", n => gameplay.BeginGame());
        Button(dead, "ResetGame", n => gameplay.ResetGame());
        if (tutorial)
        {
            Button(win, "FinishedTutorial", n => gameplay.FinishedTutorial());
        }
        else
        {
            Button(win, "NextLevel", n => gameplay.NextLevel());
        }
        Button(canvas, "MoveTo", n => gameplay.MoveTo(n));

        var player = new GameObject("Player");
        var interaction = player.AddComponent<PlayerInteraction>();
        // The camera is 6 units above the player and is tagged MainCamera, which Camera.main looks
        // up in Unity and which aim relies on.
        var eyes = Child(player, "Camera", new Vector3(0, 6, 0));
        eyes.tag = "MainCamera";
        eyes.AddComponent<Camera>();
        Set(interaction, "hand", Child(eyes, "Hand"));
        Set(interaction, "handWaving", Child(eyes, "HandWaving"));
        Set(interaction, "handBlocking", Child(eyes, "HandBlocking"));
        Set(interaction, "attractPoint", Child(player, "AttractPoint", new Vector3(0, 0, 4)));
        Set(interaction, "npcLayerMask", (LayerMask)(1 << 8));
        // 1 << 8 | 1 << 9 is 768, which covers layers 8 and 9. The spawn points below are on layer
        // 9, so casts with this mask can hit them.
        Set(interaction, "castMask", (LayerMask)(1 << 8 | 1 << 9));
        Set(interaction, "castRadius", 2f);
        gameplay.thePlayer = player;
        gameplay.centerPoint = new GameObject("CenterPoint");
        gameplay.centerPoint.transform.position = new Vector3(10, 0, 30);

        var spawnPoints = new List<GameObject>();
        // Builds four arrows, named SpawnPoint1 to SpawnPoint4 from the count so far, each with a
        // yaw in degrees; only the first gets isFirst.
        foreach (var (position, heading) in new[] { (new Vector3(0, 0, -35), 0f), (new Vector3(50, 0, -20), 323f), (new Vector3(-25, 0, 25), 250f), (new Vector3(-45, 0, -10), 90f) })
        {
            var point = new GameObject("SpawnPoint" + (spawnPoints.Count + 1)) { layer = 9 };
            point.transform.position = position;
            point.transform.rotation = Quaternion.Euler(0, heading, 0);
            point.AddComponent<SpawnPoint>().isFirst = spawnPoints.Count == 0;
            point.AddComponent<MeshRenderer>().material.SetColor("_EmissionColor", arrowColor);
            point.AddComponent<BoxCollider>().size = new Vector3(4, 1, 4);
            spawnPoints.Add(point);
        }

        if (tutorial)
        {
            var guide = new GameObject("TutorialManager").AddComponent<TutorialManager>();
            guide.scoreManager = score;
            guide.tutorialTextPanel = Child(canvas, "TutorialText").AddComponent<Text>();
            guide.firstTutorialPanel = Child(canvas, "FirstTutorialPanel");
            guide.secondTutorialPanel = Child(canvas, "SecondTutorialPanel");
            // This is SpawnPoint3, at (-25, 0, 25). While it is inactive, GameObject.Find and
            // FindObjectsOfType skip it, and so does Show.
            guide.thirdWayPoint = spawnPoints[2];
            Button(guide.firstTutorialPanel, "OnClick", n => guide.OnClick());
            Button(guide.secondTutorialPanel, "OnClick", n => guide.OnClick());
            guide.firstTutorialPanel.SetActive(false);
            guide.secondTutorialPanel.SetActive(false);
            guide.thirdWayPoint.SetActive(false);

            // Three lights at height 12 sit under one parent that holds LightPulser; Show prints
            // their intensities.
            var lights = new GameObject("Lights");
            lights.AddComponent<LightPulser>();
            foreach (var position in new[] { new Vector3(-30, 12, 0), new Vector3(0, 12, 30), new Vector3(30, 12, 0) })
            {
                Child(lights, "Light", position).AddComponent<Light>();
            }
        }
    }

    /// <summary>
    /// The new object starts at the world origin, which SetParent keeps, and then localPosition is
    /// set. The child therefore ends at the given offset from its parent, as with Camera at (0, 6,
    /// 0) under Player.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 position = default)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.transform.localPosition = position;
        return child;
    }

    static void Button(GameObject screen, string method, Action<int> click)
    {
        // The button is a child of its screen, so click finds it only while that screen is shown.
        buttons[Child(screen, method)] = click;
    }

    static GameObject Particles(string name)
    {
        var particles = new GameObject(name);
        particles.AddComponent<ParticleSystem>();
        particles.SetActive(false);
        return particles;
    }

    /// <summary>
    /// Sets a private [SerializeField] field, as a scene file does.
    /// </summary>
    static void Set(object script, string field, object value)
    {
        // Only non-public instance fields are searched: a renamed or public field makes GetField
        // return null, and the build throws NullReferenceException.
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);
    }

    /// <summary>
    /// Walks depth-first, putting each object before its children, with inactive ones included;
    /// callers do the filtering.
    /// </summary>
    static IEnumerable<GameObject> Tree(GameObject o) =>
        Enumerable.Range(0, o.transform.childCount).SelectMany(i => Tree(o.transform.GetChild(i).gameObject)).Prepend(o);
}
