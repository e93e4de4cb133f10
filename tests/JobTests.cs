/*
 * Each test plays one job of the game end to end through the GameTest helpers. Launch writes the
 * prefs file and starts the host, Press, Touch and Wait drive it, and Show renders the screen as
 * text for the assertions. The captured log holds the printed music, sound, ads, analytics and URL
 * lines, and Saved reads the prefs file back. In Touch, true is the upper half of the screen and
 * moves the upper runner; false is the lower half.
 */
using System.Linq;
using Kino;
using UnityEngine;
using Xunit;

/// <summary>One test a job of the game, played as a user does.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void LaunchWritesTheDefaultsFirstAndLoadsTheSaveLater()
    {
        // An empty prefs file has no firstTimer key, so this launch takes the first-run path.
        Launch("");
        Assert.Contains("¤0 | High Score: 0 | [1] Play", Host.Show());
        Assert.Contains("Music: menu music (looping)", log.ToString());
        // Each default must already be in the file right after launch, not only held in memory.
        foreach (string line in new[] { "SelectedChar\tstring\tRed", "Red\tint\t1", "Yellow\tint\t0", "SelectedTheme\tstring\tUnderworld", "Underworld\tint\t1", "Wonderland\tint\t0" })
        {
            Assert.Contains(line, Saved);
        }

        // Launch rewrites the file and starts the host again with a purchased and selected Yellow
        // and Wonderland, 40 cash and a best of 7.
        Launch(NotFirstRun + Shops + "Yellow\tint\t1\nSelectedChar\tstring\tYellow\nWonderland\tint\t1\nSelectedTheme\tstring\tWonderland\nCash\tint\t40\nHighScore\tint\t7\n");
        Assert.Contains("¤40 | High Score: 7", Host.Show());
        Press("Characters");
        // Pizzi costs 60, which 40 cash cannot pay, so its entry is marked "(can't)" and Yellow
        // shows as Selected.
        Assert.Contains("Red Where every run begins. | [1] Select | Yellow Earns double cash. | [2] Selected | Pizzi Gets one extra life a run. | [3] ¤60 (can't)", Host.Show());
        // Buttons are numbered across the whole shop, so the theme entries follow the character
        // entries as [5] and [6].
        Assert.Contains("Underworld | [5] Select | Wonderland | [6] Selected", Host.Show());
    }

    [Fact]
    public void PlayStartsARunWithTheSelectedRunners()
    {
        Launch(NotFirstRun + Shops + "Yellow\tint\t1\nSelectedChar\tstring\tYellow\n");
        Press("Play");
        Assert.Contains("Score | 0 | Best | 0 | [1] Pause", Host.Show());
        // Right after Play the scene object sits below y = -8. It reaches y = 0 within the 1.2 s
        // that StartRun waits.
        Assert.True(GameStateManager.instance.SceneObject.transform.position.y < -8);
        Host.Wait(1.2f);
        Assert.Equal(0, GameStateManager.instance.SceneObject.transform.position.y, 3);
        // The runner's parent is named after the instantiated prefab of the selected character.
        Assert.Equal("Yellow(Clone)", Runner(false).transform.parent.name);
        Assert.Contains("Music: play music", log.ToString());
        Host.Wait(3);
        Assert.Contains(Enemies(), e => e.transform.position.x < 5);
    }

    [Fact]
    public void TheFirstRunTeachesOneTipATapOnTheSameHalf()
    {
        Launch("");
        StartRun();
        // A first run opens with a tip, and the screen shows it paused.
        Assert.Contains("Tap a half of the screen", Host.Show());
        Assert.Contains("paused", Host.Show());
        // Two lower-half taps move on to the second tip, which keeps the time scale at 0.
        Host.Touch(false, 0);
        Host.Touch(false, 0);
        Host.Wait(1);
        Assert.Contains("Tap the same half again", Host.Show());
        Assert.Equal(0, Time.timeScale);
        // A tap on the other half leaves the second tip up.
        Host.Touch(true, 0);
        Host.Wait(1);
        Assert.Contains("Tap the same half again", Host.Show());
        // A tap on the same lower half dismisses the tip and brings the time scale back to 1.
        Host.Touch(false, 0);
        Host.Wait(0.5f);
        Assert.Equal(1, Time.timeScale);
        Host.Wait(0.5f);
        Assert.Contains("Hold the second tap", Host.Show());
        // One tap dismisses the third tip without pausing the run.
        Host.Touch(false, 0);
        Host.Wait(1);
        Assert.DoesNotContain("Hold the second tap", Host.Show());
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ATouchOrACallJumpsThatLanesRunner()
    {
        Launch();
        StartRun();
        // An upper-half touch lifts only the upper runner above y = 1.5. The lower runner stays at
        // its resting y of -0.65.
        Host.Touch(true, 0);
        Host.Wait(0.3f);
        Assert.True(Runner(false).transform.position.y > 1.5f);
        Assert.Equal(-0.65, Runner(true).transform.position.y, 0.01);
        Host.Wait(1.5f);
        // The jump sound comes first and the landing sound follows it in the log.
        Assert.Contains("Sound: jump\nSound: landing", log.ToString());
        SceneManager.instance.JumpLowerPlayer();
        Host.Wait(0.3f);
        // The lower runner jumps downward, below y = -1.5.
        Assert.True(Runner(true).transform.position.y < -1.5f);
        SceneManager.instance.JumpUpperPlayer();
        Runner(true).ForceJump();
        Host.Wait(0.1f);
        Assert.True(Runner(false).transform.position.y > 1);
    }

    [Fact]
    public void AFullMeterGivesASuperJumpToAHeldTap()
    {
        Launch();
        StartRun();
        Dodge(4);
        // About 4 s of dodged running fills the meter to somewhere from 50 to 69 percent. About 9
        // s fills it to 100 percent, with the hint and the glow.
        Assert.Matches("super jump (5|6)[0-9]%", Host.Show());
        Dodge(5);
        Assert.Contains("super jump 100% | Super jump: hold a second tap", Host.Show());
        Assert.Contains("glow", Host.Show());
        // This waits up to 5 s, in 0.1 s steps, until no enemy is between x = -4 and x = 3.
        for (int i = 0; i < 50 && Enemies().Any(e => e.transform.position.x is > -4f and < 3f); i++)
        {
            Dodge(0.1f);
        }
        // Two quick taps make an ordinary double jump, so gravity stays at 1.
        Host.Touch(true, 0);
        Host.Touch(true, 0);
        Assert.Equal(1, Runner(false).GetComponent<Rigidbody2D>().gravityScale);
        // A touch held for 0.6 s halves the gravity to 0.5, shows the super jump effects and drops
        // the meter to a single digit.
        Host.Touch(true, 0.6f);
        Assert.Equal(0.5f, Runner(false).GetComponent<Rigidbody2D>().gravityScale);
        Assert.Contains("super jump glow | particles", Host.Show());
        Assert.Matches(@"super jump \d%", Host.Show());
    }

    [Fact]
    public void TheGroundScrollsLeftAndItsSegmentsTakeTurns()
    {
        Launch();
        StartRun();
        GameObject[] ground = GameObject.FindGameObjectsWithTag("ground");
        float start = ground[0].transform.position.x;
        Host.Wait(1);
        // The ground moves 3 units left in 1 s.
        Assert.Equal(start - 3, ground[0].transform.position.x, 0.01);
        Dodge(7.5f);
        Assert.True(ground[0].transform.position.x > ground[1].transform.position.x);
        // After 7.5 s more, the first segment lies 24.96 units ahead of the second, having been
        // moved past it.
        Assert.Equal(24.96, ground[0].transform.position.x - ground[1].transform.position.x, 0.01);
    }

    [Fact]
    public void EnemiesComeInBothLanesAndBeesDive()
    {
        Launch();
        StartRun();
        bool upper = false, lower = false, dived = false;
        // This plays 60 steps of 0.1 s, 6 s in all. It records an enemy near the runners in each
        // lane and any bee below y = 2.9.
        for (int i = 0; i < 60; i++)
        {
            Dodge(0.1f);
            upper |= Enemies().Any(e => e.transform.position.y > 0 && e.transform.position.x < 4.5f);
            lower |= Enemies().Any(e => e.transform.position.y < 0 && e.transform.position.x < 4.5f);
            dived |= GameObject.FindGameObjectsWithTag("bee").Any(e => e.transform.position.y < 2.9f);
        }
        Assert.True(upper && lower && dived);
        // Under the default theme every enemy's first child is inactive; the Wonderland test
        // asserts the opposite.
        Assert.All(Enemies(), e => Assert.False(e.transform.GetChild(0).gameObject.activeSelf));
        Relaunch();
        // With the upper prefab list emptied, enemies still reach the lower lane.
        Spawner.instance.UpperEnemiesPrefabs.Clear();
        StartRun();
        Host.Wait(3);
        Assert.Contains(Enemies(), e => e.transform.position.y < 0 && e.transform.position.x < 4.5f);
    }

    [Fact]
    public void AnEnemyPassingTheRunnersScoresAndABeatenHighScoreIsSaved()
    {
        Launch();
        StartRun();
        Dodge(6);
        // The score after 6 s equals the best, and the file already holds it before any death.
        Assert.Contains($"Score | {ScoreCounter.instance.score} | Best | {ScoreCounter.instance.score}", Host.Show());
        Assert.Contains($"HighScore\tint\t{ScoreCounter.instance.score}", Saved);
        Assert.True(ScoreCounter.instance.score > 0);
    }

    [Fact]
    public void DeathEndsTheRunAndCashesOutTheScore()
    {
        Launch(NotFirstRun + Shops + "Yellow\tint\t1\nSelectedChar\tstring\tYellow\n");
        StartRun();
        Dodge(6);
        WaitForDeath();
        // The selected Yellow doubles the cash paid out, so a score of 5 pays 10.
        int score = ScoreCounter.instance.score, cash = 2 * score;
        Assert.Contains($"Score: {score}  + ¤{cash} | [2] Retry", Host.Show());
        Assert.Contains("upper runner y=0.6 dead", Host.Show());
        Assert.True(AdManager.instance.BannerShown);
        // The death music starts before an interstitial is asked for.
        Assert.Contains("Music: death music (looping)\nAds: interstitial asked for", log.ToString());
        Assert.Contains($"Cash\tint\t{cash}", Saved);
        Host.Wait(1);
        // One second later the HUD shows the new cash and a super jump meter reset to 0%.
        Assert.Contains($"¤{cash} | ¤0 | super jump 0% |", Host.Show());
    }

    [Fact]
    public void AnExtraLifeGoesOnWithTheScoreOnce()
    {
        // Pizzi is bought and selected, so a death offers an extra life.
        Launch(NotFirstRun + Shops + "Pizzi\tint\t1\nSelectedChar\tstring\tPizzi\n");
        StartRun();
        Dodge(6);
        WaitForDeath();
        int score = ScoreCounter.instance.score;
        Assert.Contains("You have an extra life", Host.Show());
        Press("Use extra life");
        Host.Wait(1.2f);
        // Using the extra life keeps the score and clears the death.
        Assert.DoesNotContain("extra life", Host.Show());
        Assert.Contains($"Score | {score} |", Host.Show());
        Assert.DoesNotContain("dead", Host.Show());
        WaitForDeath();
        // A second death goes straight to Retry, so the extra life is given once a run.
        Assert.Contains("Retry", Host.Show());
    }

    [Fact]
    public void PauseStopsTheRunAndResumeGoesOn()
    {
        Launch();
        StartRun();
        Press("Pause");
        string paused = Host.Show();
        Assert.Contains("Paused | [1] Resume", paused);
        Host.Wait(1);
        // While paused, the screen stays the same over 1 s of waiting.
        Assert.Equal(paused, Host.Show());
        Press("Resume");
        Host.Wait(0.5f);
        // After Resume the screen differs from the paused one even with the Pause label put back,
        // so the run has moved.
        Assert.NotEqual(paused.Replace("Paused | [1] Resume", "[1] Pause"), Host.Show());
        Assert.DoesNotContain("Resume", Host.Show());
    }

    [Fact]
    public void RetryStartsANewRunWithAGlitch()
    {
        Launch();
        StartRun();
        WaitForDeath();
        Press("Retry");
        // Right after Retry the glitch intensity is about 1 and the scene is already at y = 0,
        // with the banner hidden. The glitch is gone 1.2 s later.
        Assert.Equal(1, Camera.main.GetComponent<DigitalGlitch>().intensity, 1);
        Assert.Equal(0, GameStateManager.instance.SceneObject.transform.position.y, 3);
        Assert.False(AdManager.instance.BannerShown);
        Host.Wait(1.2f);
        Assert.Equal(0, Camera.main.GetComponent<DigitalGlitch>().intensity);
        Assert.DoesNotContain("dead", Host.Show());
    }

    [Fact]
    public void TheCharacterShopBuysAndSelectsForTheNextRunAndLaunch()
    {
        Launch(NotFirstRun + "Cash\tint\t100\n");
        Press("Characters");
        // The first press buys Yellow for 30, which leaves 70. The file holds the new cash at
        // once, and a second press selects Yellow.
        PressEntry("Yellow");
        Assert.Contains("¤70 |", Host.Show());
        Assert.Contains("Cash\tint\t70", Saved);
        PressEntry("Yellow");
        Assert.Contains("Yellow Earns double cash. | [2] Selected", Host.Show());
        Host.Escape();
        Assert.Contains("[1] Play", Host.Show());
        StartRun();
        Assert.Equal("Yellow(Clone)", Runner(false).transform.parent.name);
        WaitForDeath();
        Press("Characters");
        // Back from a shop opened after a death returns to the death screen, not to the menu.
        Press("Back");
        Assert.Contains("[2] Retry", Host.Show());
        Relaunch();
        // After a relaunch, Yellow is still selected and is still marked purchased at index 1.
        Assert.Equal(CharType.Yellow, CharSelection.instance.selected.type);
        Assert.True(CharSelection.instance.characters[1].purchased);
    }

    [Fact]
    public void TheThemeShopBuysAndSelectsTheLookOfTheNextRun()
    {
        Launch(NotFirstRun + "Cash\tint\t100\n");
        Press("Characters");
        // The first press buys Wonderland for 50 and the second selects it.
        PressEntry("Wonderland");
        PressEntry("Wonderland");
        Assert.Contains("¤50 |", Host.Show());
        Assert.Contains("Wonderland | [6] Selected", Host.Show());
        Host.Escape();
        StartRun();
        Host.Wait(3);
        Assert.Contains("ground: Wonderland ground", Host.Show());
        Assert.All(Enemies(), e => Assert.True(e.transform.GetChild(0).gameObject.activeSelf));
        Relaunch();
        Assert.Equal(ThemeType.Wonderland, ThemeManager.instance.SelectedTheme.type);
        // The selected theme and its upper background sprite come back from the file on relaunch.
        Assert.Equal("Wonderland sky", ThemeManager.instance.UpperBackground.sprite.name);
    }

    [Fact]
    public void TheMenuResetsTheHighScore()
    {
        Launch(NotFirstRun + "HighScore\tint\t9\n");
        Assert.Contains("High Score: 9", Host.Show());
        // The reset shows 0 at once and still shows 0 after a relaunch.
        Press("Reset high score");
        Assert.Contains("High Score: 0", Host.Show());
        Relaunch();
        Assert.Contains("High Score: 0", Host.Show());
    }

    [Fact]
    public void ReviewAndLinksGoToTheDevice()
    {
        Launch();
        Press("Rate the game");
        Press("Website");
        // Each button prints its link through Application.OpenURL.
        Assert.Contains("Open URL: market://details?id=", log.ToString());
        Assert.Contains("Open URL: https://example.com/", log.ToString());
    }

    [Fact]
    public void MusicAndSoundsFollowTheRunAndTheSoundButtons()
    {
        Launch();
        StartRun();
        Host.Touch(true, 0);
        WaitForDeath();
        // The music and sounds must appear in this order across the menu, the run, a jump and a
        // death.
        Assert.Matches("Music: menu music(.|\n)*Music: play music(.|\n)*Sound: jump(.|\n)*Sound: death(.|\n)*Music: death music", log.ToString());
        // With both audio sources muted, the sound button reads "Sound off", and a press turns it
        // to "Sound on".
        AudioController.instance.musicSource.mute = AudioController.instance.soundSource.mute = true;
        Press("Retry");
        Assert.Contains("[2] Sound off", Host.Show());
        Press("Sound off");
        Assert.Contains("[2] Sound on", Host.Show());
    }

    [Fact]
    public void AnalyticsRecordsTheRunsEvents()
    {
        // Launching on empty prefs makes Play record both the first interaction and the game
        // start.
        Launch("");
        StartRun();
        Assert.Contains("Analytics: first interaction\n", log.ToString());
        Assert.Contains("Analytics: game start\n", log.ToString());
        // Three lower-half taps, one a second, pass the three first-run tips.
        for (int tip = 0; tip < 3; tip++)
        {
            Host.Touch(false, 0);
            Host.Wait(1);
        }
        WaitForDeath();
        // The game-over line carries the final score and the name of the cloned enemy that ended
        // the run.
        Assert.Matches($"Analytics: game over {ScoreCounter.instance.score} (Walker|Flyer|Spinner)\\(Clone\\)", log.ToString());
        Press("Retry");
        // A retry is recorded as a level start named Retry with index 1.
        Assert.Contains("Analytics: level start Retry 1\n", log.ToString());
    }
}
