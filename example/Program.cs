using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the Unity player's part: starts on MainMenu, runs the frame loop, takes one command a line
/// and prints what the screen would show after each.
/// </summary>
public static class Program
{
    public static void Main(string[] args) {
        Scenes.Register(args.Contains("clearPlayerPrefs"));
        Run(Console.In);
    }

    public static void Run(TextReader input) {
        bool quit = false;
        Application.quitting += () => quit = true;
        SceneManager.LoadScene("MainMenu");
        Frames(1);
        Print();
        for (string line; !quit && (line = input.ReadLine()) != null;) {
            Execute(line);
            Print();
        }
    }

    /// <summary>
    /// hold KEY... N holds the keys for N frames, click NAME presses a button of the scene and
    /// sound V moves the volume slider.
    /// </summary>
    public static void Execute(string line) {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 2 && words[0] == "click" && GameObject.Find(words[1])?.GetComponent<Button>() is Button button) {
            button.onClick.Invoke();
            Frames(1);
        } else if (words.Length == 2 && words[0] == "sound" && GameObject.Find("Sound")?.GetComponent<Slider>() is Slider slider
                && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float volume)) {
            slider.value = volume;
            Frames(1);
        } else if (words.Length > 1 && words[0] == "hold" && int.TryParse(words[^1], out int frames) && words[1..^1].All(key => Enum.TryParse(key, true, out KeyCode _))) {
            Input.heldKeys.UnionWith(words[1..^1].Select(key => Enum.Parse<KeyCode>(key, true)));
            Frames(frames);
            Input.heldKeys.Clear();
        } else {
            Console.WriteLine("commands: hold KEY... N, click NAME, sound V; no such key, button or slider here");
        }
    }

    /// <summary>
    /// Runs the frames; a scene loaded by the last one gets one more, so that it has started.
    /// </summary>
    public static void Frames(int count) {
        bool loaded = false;
        for (int i = 0; i < count; i++) {
            loaded = Engine.Frame();
        }
        if (loaded) {
            Engine.Frame();
        }
    }

    static void Print() {
        Console.WriteLine("== " + SceneManager.GetActiveScene().name);
        foreach (GameObject go in Engine.objects.Where(go => go.activeInHierarchy)) {
            float angle = go.transform.rotation.eulerAngles.z;
            string shows = string.Join("", go.GetComponents<Component>().Select(Shows));
            Console.WriteLine(go.name + " " + go.transform.position + (angle != 0f ? string.Format(CultureInfo.InvariantCulture, " {0:0.0}°", angle) : "") + shows);
        }
    }

    static string Shows(Component component) => component switch {
        Text text => " \"" + text.text + "\"",
        Image image => " " + image.color,
        SpriteRenderer renderer when renderer.enabled => " sprite " + renderer.sprite.name,
        AudioSource source => string.Format(CultureInfo.InvariantCulture, " volume {0:0.00}", source.volume),
        ParticleSystem particles when particles.isPlaying => " particles",
        Animator animator => " gravityActive " + animator.GetBool("gravityActive"),
        Animation animation when animation.isPlaying => " animation",
        Slider slider => string.Format(CultureInfo.InvariantCulture, " slider {0:0.00}", slider.value),
        _ => ""
    };
}
