/*
 * Builds in code what the scene files and prefabs would hold. Register runs once at start: it
 * makes the prefabs, which stay out of every scene because no build is running, and stores one
 * builder per scene name in Engine.scenes. The engine calls a builder each time that scene loads,
 * so every load starts from fresh objects, and it sends Awake only after the builder returns.
 * Builders set script fields through Add, hook buttons to script methods and hand the shared
 * prefabs to the scripts that copy them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Controls = PlayerController.Controls;

/// <summary>
/// What the scene files would hold: the scenes MainMenu and Level-n and their prefabs, built in
/// code with the fields set as the inspector would set them.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Bounds both the registered Level-n scenes and the menu's level boxes. The level equal to it
    /// is flagged isLastLevel and gets the deadly hazard.
    /// </summary>
    public const int LastLevel = 2;

    static readonly Sprite blank = new Sprite { name = "blank" };
    /// <summary>
    /// Holds one pickup prefab per Controls value and is filled by Register. Level's Part helper
    /// reads it by indexer, so a level built before Register would throw KeyNotFoundException.
    /// </summary>
    static readonly Dictionary<Controls, GameObject> pickups = new Dictionary<Controls, GameObject>();
    static GameObject shot, bomb, ejection;

    /// <summary>
    /// Builds the prefabs and registers every scene. clearPlayerPrefs is the menu's option to
    /// delete the save.
    /// </summary>
    public static void Register(bool clearPlayerPrefs) {
        GameObject explosion = Make("Explosion", 0, 0);
        Add<ParticleSystem>(explosion).Play();
        ejection = Make("Ejection", 0, 0);
        Add<Selfdestroy>(ejection, ("lifetime", 1f));
        Add<ParticleSystem>(ejection).Play();
        shot = Body(Make("Shot", 0, 0), 0.1f, false);
        Add<Shot>(shot);
        bomb = Body(Make("Bomb", 0, 0), 0.3f, true);
        Add<Bomb>(bomb, ("explosion", explosion));
        Add<SpriteRenderer>(Make("BombLight", 0, 0, bomb), ("sprite", blank));
        foreach (Controls part in Enum.GetValues<Controls>()) {
            pickups[part] = Body(Make("Pickup-" + part, 0, 0), 0.3f, true);
            Add<EjectedPart>(pickups[part], ("partType", part));
        }

        Engine.scenes["MainMenu"] = () => MainMenu(clearPlayerPrefs);
        for (int level = 1; level <= LastLevel; level++) {
            // Takes a copy on each pass so each lambda keeps its own number. Capturing level
            // itself would leave every builder seeing its end value 3 and building Level(3).
            int n = level;
            Engine.scenes["Level-" + n] = () => Level(n);
        }
    }

    static void MainMenu(bool clearPlayerPrefs) {
        Slider slider = Add<Slider>(Make("Sound", 0, -2));
        MenuManager menu = Add<MenuManager>(Make("MenuManager", 0, 0), ("clearPlayerPrefs", clearPlayerPrefs), ("soundSlider", slider));
        slider.onValueChanged.AddListener(menu.OnSoundValueChanged);
        Add<Button>(Make("Play", 0, 2)).onClick.AddListener(menu.Play);
        Add<Button>(Make("Quit", 0, -4)).onClick.AddListener(menu.Quit);
        for (int level = 1; level <= LastLevel; level++) {
            // The formula 4 * level - 6 puts level 1 at -2 and level 2 at 2, centered on the menu.
            GameObject box = Make("Level-" + level, 4 * level - 6, 0);
            LevelBox levelBox = Add<LevelBox>(box, ("level", level), ("uiLevel", Add<Text>(Make("Label", 0, 1, box))),
                ("uiIconLocked", Make("Locked", 0, 0, box)), ("uiIconUnlocked", Make("Unlocked", 0, 0, box)),
                ("uiIconDone", Make("Done", 0, 0, box)), ("uiTime", Add<Text>(Make("Time", 0, -1, box))));
            // The button sits on the box itself, so click Level-1 finds it by the box's name and
            // starts that level.
            Add<Button>(box).onClick.AddListener(levelBox.StartLevel);
        }
    }

    static void Level(int level) {
        Add<CameraShaker>(Make("Main Camera", 0, 0, tag: "MainCamera"));

        // The LevelManager's object is also the goal: a trigger circle of radius 1, sixteen units
        // above the ship's start.
        GameObject goal = Make("LevelManager", 0, 16);
        GameObject screen = Make("PostGameScreen", 0, 0);
        LevelManager levelManager = Add<LevelManager>(goal, ("level", level), ("isLastLevel", level == LastLevel),
            ("postGameScreen", screen), ("timer", Add<Text>(Make("Timer", 0, 9))));
        Add<CircleCollider2D>(goal, ("radius", 1f), ("isTrigger", true));
        Add<Button>(Make("Retry", -2, 0, screen)).onClick.AddListener(levelManager.Retry);
        Add<Button>(Make("Next", 0, 0, screen)).onClick.AddListener(levelManager.LoadNextLevel);
        Add<Button>(Make("Menu", 2, 0, screen)).onClick.AddListener(levelManager.LoadMenu);
        // The screen is deactivated after its buttons are made, and its children count as inactive
        // through activeInHierarchy until it is shown.
        screen.SetActive(false);

        GameObject ship = Make("Ship", 0, 0, tag: "Player");
        Add<Rigidbody2D>(ship);
        Add<CircleCollider2D>(ship, ("radius", 0.5f));
        Add<CircleCollider2D>(ship, ("radius", 0.6f), ("isTrigger", true));
        Add<AudioControl>(ship);
        Add<AudioSource>(Make("EngineAudio", 0, 0, ship));
        Add<AudioSource>(Make("ShotAudio", 0, 0, ship), ("volume", 0.5f));
        // Makes each part a child of the ship with a blank sprite, and gives its PlayerPart the
        // pickup prefab for the control it stands for.
        PlayerPart Part(string name, float x, float y, Controls type) {
            GameObject part = Make(name, x, y, ship);
            Add<SpriteRenderer>(part, ("sprite", blank));
            return Add<PlayerPart>(part, ("ejectedPartPrefab", pickups[type]));
        }
        PlayerPart main = Part("MainThrusters", 0, -0.5f, Controls.Forward), back = Part("BackThrusters", 0, 0.45f, Controls.Back);
        Add<PlayerController>(ship, ("availableControls", (Controls)63), ("mainThrusters", main), ("backThrusters", back),
            ("leftWing", Part("LeftWing", -0.5f, 0, Controls.TurnLeft)), ("rightWing", Part("RightWing", 0.5f, 0, Controls.TurnRight)),
            ("mainCannon", Part("MainCannon", 0, 0.5f, Controls.Shot)), ("bombCannon", Part("BombCannon", 0, -0.3f, Controls.Bomb)),
            ("PsForward", Add<ParticleSystem>(Make("PsForward", 0, 0, main.gameObject))),
            ("PsBack1", Add<ParticleSystem>(Make("PsBack1", -0.2f, 0, back.gameObject))),
            ("PsBack2", Add<ParticleSystem>(Make("PsBack2", 0.2f, 0, back.gameObject))),
            ("ejectionAnimation", ejection), ("shotPrefab", shot), ("shotSpawn", Make("ShotSpawn", 0, 0.3f, ship).transform),
            ("bombPrefab", bomb), ("bombSpawn", Make("BombSpawn", 0, -0.3f, ship).transform), ("bombSpeed", 0f),
            ("mainThrusterMixerSnapshotOn", new AudioMixerSnapshot()), ("mainThrusterMixerSnapshotOff", new AudioMixerSnapshot()),
            ("backThrusterMixerSnapshotOn", new AudioMixerSnapshot()), ("backThrusterMixerSnapshotOff", new AudioMixerSnapshot()));

        GameObject hud = Make("HUD", 0, -9);
        List<UIControl> icons = new List<UIControl>();
        foreach (Controls part in Enum.GetValues<Controls>()) {
            // Using icons.Count as x spaces the icons one unit apart in enum order: 0, 1, 2 and so
            // on.
            GameObject icon = Make("Icon-" + part, icons.Count, 0, hud);
            Add<Image>(icon);
            icons.Add(Add<UIControl>(icon, ("controle", part)));
        }
        Add<UIAvailableControls>(hud, ("UIControls", icons), ("availableColor", new Color(1f, 1f, 1f)), ("unavailableColor", new Color(0.3f, 0.3f, 0.3f)));
        Add<FPSCounter>(hud, ("_fpsText", Add<Text>(Make("FPS", 7, 0, hud))));

        Sprite[] stages = { new Sprite { name = "scrap-0", size = 1.5f }, new Sprite { name = "scrap-1", size = 1.2f },
            new Sprite { name = "scrap-2", size = 0.9f }, new Sprite { name = "scrap-3", size = 0.6f } };
        GameObject scrap = Make("Scrap", -5, 0);
        Add<Rigidbody2D>(scrap);
        Add<SpriteRenderer>(scrap, ("sprite", stages[0]));
        List<Vector2> outline = new List<Vector2>();
        // The collider path is the first stage's square, with corners at ±0.75 for size 1.5.
        stages[0].GetPhysicsShape(0, outline);
        PolygonCollider2D polygon = Add<PolygonCollider2D>(scrap);
        // SetPath writes into an existing slot, so pathCount must be set first.
        polygon.pathCount = 1;
        polygon.SetPath(0, outline.ToArray());
        Add<Scrap>(scrap, ("spriteArray", stages));

        GameObject blackhole = Make("Blackhole", -10, 0);
        Add<CircleCollider2D>(blackhole, ("radius", 1f));
        Add<Blackhole>(blackhole);

        GameObject field = Make("GravityField", 0, 8);
        Add<CircleCollider2D>(field, ("radius", 3f), ("isTrigger", true));
        Add<GravityField>(field, ("gravityAnimator", Add<Animator>(field)), ("force", 2f));

        GameObject exit = Make("WormholeExit", -3, 16);
        Add<Animation>(exit);
        GameObject wormhole = Make("Wormhole", 5, 0);
        Add<CircleCollider2D>(wormhole, ("isTrigger", true));
        Add<Wormhole>(wormhole, ("wormholeExit", exit), ("launchPlayerWithForce", true));

        // The last level's hazard is a deadly trigger.
        GameObject hazard = Make("DamagePlayer", 0, -5);
        // Both flags follow the same test, so withTrigger is true exactly when the circle is a
        // trigger. Level 1 gives a solid circle dealing 5; level 2 gives a trigger dealing 100.
        Add<CircleCollider2D>(hazard, ("isTrigger", level == LastLevel));
        Add<DamagePlayer>(hazard, ("damage", level == LastLevel ? 100 : 5), ("withTrigger", level == LastLevel));
    }

    /// <summary>
    /// The object is parented before it is positioned, so x and y are relative to the parent.
    /// SetParent keeps the world origin the object starts at, and the localPosition line then
    /// overrides it.
    /// </summary>
    static GameObject Make(string name, float x, float y, GameObject parent = null, string tag = "Untagged") {
        GameObject go = new GameObject(name) { tag = tag };
        if (parent != null) {
            go.transform.SetParent(parent.transform);
        }
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    /// <summary>
    /// Gives a prefab a body, a circle collider and the blank sprite, and returns the same object
    /// so calls can nest.
    /// </summary>
    static GameObject Body(GameObject go, float radius, bool trigger) {
        Add<Rigidbody2D>(go);
        Add<CircleCollider2D>(go, ("radius", radius), ("isTrigger", trigger));
        Add<SpriteRenderer>(go, ("sprite", blank));
        return go;
    }

    /// <summary>
    /// Sets each named field on typeof(T), public or private, right after AddComponent and so
    /// before Awake. A misspelled name makes GetField return null, and SetValue then throws
    /// NullReferenceException. A value of the wrong type throws ArgumentException. Private fields
    /// declared on a base class are not found.
    /// </summary>
    static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component, new() {
        T component = go.AddComponent<T>();
        foreach (var (field, value) in fields) {
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        }
        return component;
    }
}
