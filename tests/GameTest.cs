using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test launches the example's own scene on fresh prefs in a temporary file and plays it
/// through the host's loop; what the game prints is captured.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected const string NotFirstRun = "firstTimer\tint\t1\n";
    protected const string Shops = "CharSelectionFirstTimer\tint\t1\nThemeSelectionFirstTimer\tint\t1\nRed\tint\t1\nUnderworld\tint\t1\n";
    private readonly string prefs = Path.GetTempFileName();
    private readonly TextWriter console = Console.Out;
    protected readonly StringWriter log = new StringWriter();

    protected GameTest()
    {
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefs);
    }

    /// <summary>Launches on the given saved prefs, one "key TAB int|string TAB value" line each.</summary>
    protected void Launch(string saved = NotFirstRun)
    {
        File.WriteAllText(prefs, saved);
        Host.Launch(prefs);
    }

    protected void Relaunch()
    {
        Host.Quit();
        Host.Launch(prefs);
    }

    protected string Saved => File.ReadAllText(prefs);

    protected void Press(string button)
    {
        Assert.True(Host.Press(button), button + " is not pressable: " + Host.Show());
    }

    /// <summary>Presses the button of the shop entry whose description names the item.</summary>
    protected void PressEntry(string item)
    {
        Press((Host.Buttons().ToList().FindIndex(b => b.transform.parent.GetComponentInChildren<Text>().text.Contains(item)) + 1).ToString());
    }

    protected static PlayerMover Runner(bool lower)
    {
        return GameObject.FindGameObjectsWithTag("Player").Select(p => p.GetComponent<PlayerMover>()).Single(p => p.isLowerPlayer == lower);
    }

    protected static GameObject[] Enemies()
    {
        return new[] { "Walker", "bee", "Enemy" }.SelectMany(GameObject.FindGameObjectsWithTag).ToArray();
    }

    /// <summary>Presses Play and waits for the scene to reach its play position.</summary>
    protected void StartRun()
    {
        Press("Play");
        Host.Wait(1.2f);
    }

    /// <summary>Plays on, jumping a standing runner over a ground enemy about to reach it.</summary>
    protected void Dodge(float seconds)
    {
        for (int frame = 0; frame < seconds / Host.FrameLength; frame++)
        {
            PlayerMover threatened = new[] { false, true }.Select(Runner).FirstOrDefault(r => Math.Abs(r.transform.position.y) < 0.7f
                && Enemies().Any(e => Math.Abs(e.transform.position.y - r.transform.position.y) < 0.5f && e.transform.position.x - r.transform.position.x is > 1.8f and < 2.6f)
                && (r.isLowerPlayer || !Enemies().Any(e => e.CompareTag("bee") && e.transform.position.x - r.transform.position.x is > -1f and < 4f)));
            if (threatened != null)
            {
                Host.Touch(!threatened.isLowerPlayer, 0);
            }
            else
            {
                Host.Wait(Host.FrameLength);
            }
        }
    }

    /// <summary>Waits until a death shows its panel or the game-over screen.</summary>
    protected void WaitForDeath()
    {
        for (int i = 0; i < 1200 && !new[] { "Retry", "Use extra life", "No thanks" }.Any(Host.Show().Contains); i++)
        {
            Host.Wait(Host.FrameLength);
        }
    }
}
