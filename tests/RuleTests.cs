/*
 * These tests check the rules the game's jobs depend on: the jump limit, the order of offers at a
 * death, what a purchase costs and the enemy pool. They use the same launch, press and wait
 * helpers as the job tests, and they count sounds in the captured log.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void WithoutAFullMeterARunnerJumpsTwiceAtMostUntilItLands()
    {
        Launch();
        StartRun();
        Host.Touch(true, 0);
        Host.Touch(true, 0);
        Host.Touch(true, 0);
        // Three quick touches give only two jump sounds. After 2 s on the ground, a fourth touch
        // gives the third.
        Assert.Equal(2, log.ToString().Split("Sound: jump").Length - 1);
        Host.Wait(2);
        Host.Touch(true, 0);
        Assert.Equal(3, log.ToString().Split("Sound: jump").Length - 1);
    }

    [Fact]
    public void DeathOffersAnExtraLifeThenAReadyVideoThenEndsTheRun()
    {
        Launch(NotFirstRun + Shops + "Pizzi\tint\t1\nSelectedChar\tstring\tPizzi\n");
        // The video is made ready before the run. It is offered only after the extra life has been
        // used, and the offer pauses the game.
        AdManager.instance.RewardedVideoReady = true;
        StartRun();
        WaitForDeath();
        Assert.Contains("You have an extra life", Host.Show());
        Assert.DoesNotContain("No thanks", Host.Show());
        Press("Use extra life");
        Host.Wait(1.2f);
        WaitForDeath();
        Assert.Contains("Watch a video to go on?", Host.Show());
        Assert.Contains("paused", Host.Show());
        Press("No thanks");
        Host.Wait(0.5f);
        Assert.Contains("[2] Retry", Host.Show());
    }

    [Fact]
    public void AnEntryThatCashCannotPayForIsNotPressableAndBuysNothing()
    {
        Launch(NotFirstRun + "Cash\tint\t20\n");
        Press("Characters");
        Assert.Contains("Yellow Earns double cash. | [2] ¤30 (can't)", Host.Show());
        Assert.Contains("Wonderland | [6] ¤50 (can't)", Host.Show());
        Assert.False(Host.Press("2"));
        // The buttons are not pressable, so their handlers are invoked directly. This checks that
        // the handlers themselves refuse the purchase and leave 20 cash.
        Host.Buttons().ElementAt(1).onClick.Invoke();
        Host.Buttons().ElementAt(5).onClick.Invoke();
        Assert.Contains("¤20 |", Host.Show());
        Assert.False(CharSelection.instance.characters[1].purchased);
        Assert.False(ThemeManager.instance.themes[1].purchased);
    }

    [Fact]
    public void APurchaseTakesExactlyItsCostWhateverTheCashModifier()
    {
        Launch(NotFirstRun + "Cash\tint\t100\n");
        Press("Characters");
        PressEntry("Yellow");
        PressEntry("Yellow");
        Assert.Equal(2, CharSelection.instance.selected.cashModifier);
        PressEntry("Wonderland");
        // Starting from 100, Yellow costs 30 and Wonderland costs 50, which leaves 20 even with
        // Yellow's cash modifier of 2.
        Assert.Contains("¤20 |", Host.Show());
        Assert.Contains("Cash\tint\t20", Saved);
    }

    [Fact]
    public void AnEnemyThatLeavesTheScreenGoesBackToItsPool()
    {
        Launch();
        StartRun();
        EnemyMover enemy = null;
        for (int i = 0; i < 50 && enemy == null; i++)
        {
            Dodge(0.1f);
            enemy = Enemies().Select(e => e.GetComponent<EnemyMover>()).FirstOrDefault(e => !e.isDisabled());
        }
        float leftmost = 15;
        for (int i = 0; i < 100 && !enemy.isDisabled(); i++)
        {
            Dodge(0.1f);
            leftmost = System.Math.Min(leftmost, enemy.transform.position.x);
        }
        Assert.True(enemy.isDisabled());
        // The enemy passes x = -10 before it is disabled and put back at x = 15. The pool still
        // counts 24 enemies.
        Assert.True(leftmost < -10);
        Assert.Equal(15, enemy.transform.position.x);
        Assert.Equal(24, Enemies().Length);
    }
}
