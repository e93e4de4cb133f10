/*
 * Drives the built scene as a player would. Launch resets the engine, builds the scene and enters
 * play mode; every other call advances it in fixed 1/60 s frames through Engine.Step, carrying
 * that frame's touches, key or button click. Buttons and texts are found by walking the active
 * part of GameScene.Canvas depth first, the same order for Show's numbering and Press's numbers,
 * so [3] in the printout is what Press("3") clicks. Show then adds the runners, enemies near the
 * middle, the ground sprite and the camera effects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Kino;
using MK.Glow;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: launches the scene, runs the player loop at a fixed frame length with the
/// player's touches, button presses and keys, and tells what the screen shows.
/// </summary>
public static class Host
{
    public const float FrameLength = 1f / 60;

    /// <summary>Enters play mode on a new scene; the saved prefs are read from prefsPath.</summary>
    public static void Launch(string prefsPath)
    {
        // Reset comes first so script statics such as singleton instances are cleared; the fixed
        // seed repeats random draws on every launch; Build precedes Play so fields are set before
        // Awake, and the empty frame then runs Start.
        Engine.Reset(typeof(GameStateManager).Assembly);
        PlayerPrefs.FilePath = prefsPath;
        UnityEngine.Random.InitState(1);
        GameScene.Build();
        Engine.Play();
        Frame(new Touch[0]);
    }

    public static void Quit()
    {
        Engine.Quit();
    }

    public static void Wait(float seconds)
    {
        // Frame counts are rounded: 0.5 s runs 30 frames, while anything under 1/120 s runs none.
        for (int i = 0; i < Math.Round(seconds / FrameLength); i++)
        {
            Frame(new Touch[0]);
        }
    }

    /// <summary>A finger on the upper or lower half: it begins, stays for holdSeconds, and ends.</summary>
    public static void Touch(bool upper, float holdSeconds)
    {
        Touch touch = new Touch { position = new Vector2(Screen.width / 2, upper ? Screen.height * 3 / 4 : Screen.height / 4), phase = TouchPhase.Began };
        Frame(new[] { touch });
        touch.phase = TouchPhase.Stationary;
        // A tap (0 s) is only a Began frame and an Ended frame; holding 1 s adds 60 Stationary
        // frames between them.
        for (int i = 0; i < Math.Round(holdSeconds / FrameLength); i++)
        {
            Frame(new[] { touch });
        }
        touch.phase = TouchPhase.Ended;
        Frame(new[] { touch });
    }

    /// <summary>Presses a shown, pressable button by its name, its label or its number on the screen.</summary>
    public static bool Press(string button)
    {
        List<Button> shown = Buttons().ToList();
        // A number from 1 to the count of shown buttons picks by position; anything else matches
        // the object name or label, ignoring case.
        Button pressed = int.TryParse(button, out int n) && n >= 1 && n <= shown.Count ? shown[n - 1]
            : shown.FirstOrDefault(b => b.name.Equals(button, StringComparison.OrdinalIgnoreCase) || Label(b).Equals(button, StringComparison.OrdinalIgnoreCase));
        if (pressed == null || !pressed.interactable)
        {
            return false;
        }
        // Last frame's touches are cleared, and the click runs inside the step, after physics and
        // before Update.
        Input.touches = new Touch[0];
        Engine.Step(FrameLength, pressed.onClick.Invoke);
        return true;
    }

    public static void Escape()
    {
        // The key counts as down for this one frame, since Step clears keysDown at its end.
        Input.SetKeyDown(KeyCode.Escape);
        Frame(new Touch[0]);
    }

    private static void Frame(Touch[] touches)
    {
        Input.touches = touches;
        Engine.Step(FrameLength);
    }

    private static IEnumerable<GameObject> Shown(GameObject go)
    {
        // An inactive object ends its branch, so children of a hidden panel are skipped even when
        // they are active themselves.
        return go.activeSelf ? new[] { go }.Concat(Enumerable.Range(0, go.transform.childCount).SelectMany(i => Shown(go.transform.GetChild(i).gameObject))) : new GameObject[0];
    }

    public static IEnumerable<Button> Buttons()
    {
        return Shown(GameScene.Canvas).Select(go => go.GetComponent<Button>()).Where(b => b != null);
    }

    private static string Label(Button button)
    {
        return button.GetComponentInChildren<Text>().text;
    }

    /// <summary>The shown texts and numbered buttons in order, then what is seen of the world.</summary>
    public static string Show()
    {
        List<string> screen = new List<string>();
        foreach (GameObject go in Shown(GameScene.Canvas))
        {
            Button button = go.GetComponent<Button>();
            Text text = go.GetComponent<Text>();
            Slider slider = go.GetComponent<Slider>();
            if (button != null)
            {
                screen.Add($"[{screen.Count(s => s.StartsWith("[")) + 1}] {Label(button)}" + (button.interactable ? "" : " (can't)"));
            }
            else if (text != null && text.text != "" && go.transform.parent.GetComponent<Button>() == null)
            {
                screen.Add(Regex.Replace(text.text, "<.*?>", "").Replace("\n", " "));
            }
            else if (slider != null)
            {
                screen.Add($"super jump {slider.value * 100:0}%");
            }
        }
        List<string> world = new List<string>();
        foreach (PlayerMover runner in GameObject.FindGameObjectsWithTag("Player").Select(p => p.GetComponent<PlayerMover>()))
        {
            world.Add($"{(runner.isLowerPlayer ? "lower" : "upper")} runner y={runner.transform.position.y:0.0}" + (runner.GetComponent<Animator>().GetBool("Die") ? " dead" : ""));
        }
        foreach (string tag in new[] { "Walker", "bee", "Enemy" })
        {
            // Only enemies within 5 units of the centre are listed, slightly wider than the 4.5
            // units visible either side.
            world.AddRange(GameObject.FindGameObjectsWithTag(tag).Where(e => Math.Abs(e.transform.position.x) < 5).Select(e => $"{tag} ({e.transform.position.x:0.0}, {e.transform.position.y:0.0})"));
        }
        GameObject ground = GameObject.FindGameObjectsWithTag("ground").FirstOrDefault();
        if (ground != null)
        {
            world.Add("ground: " + ground.GetComponent<SpriteRenderer>().sprite.name);
        }
        Camera cam = Camera.main;
        world.AddRange(new[] {
            cam.GetComponent<Animator>().GetBool("ToGlow") ? "glow" : null,
            cam.GetComponent<MKGlowFree>().GlowIntensityInner > 0 ? "super jump glow" : null,
            Engine.SceneObjects().Any(go => go.activeInHierarchy && go.GetComponent<ParticleSystem>()?.isPlaying == true) ? "particles" : null,
            cam.GetComponent<DigitalGlitch>().intensity > 0 ? "glitch" : null,
            Time.timeScale == 0 ? "paused" : null }.Where(s => s != null));
        return "screen: " + string.Join(" | ", screen) + (world.Count > 0 ? "\nworld: " + string.Join(" | ", world) : "");
    }
}
