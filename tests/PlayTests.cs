/*
 * Drives whole game runs through the Launch harness and checks scoring, coins, stage changes,
 * saving, resurrection, ad pacing on returning to the menu, and sharing. Each test builds a fresh
 * Launch, which can take a setup action that runs before play, then issues drops by offset and
 * reads state back through Statistic.statistic, the generator's CurrentStage and tap events, UI
 * lookups such as Launch.Text and Launch.Shown, and the captured Output log. In these tests a drop
 * of -1 always misses and ends the run.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class PlayTests
{
    [Fact]
    public void ALandedBridgeScoresAndShiftsTheSceneToANewBlock()
    {
        Launch game = new Launch();
        game.ToFirstTapping();
        Assert.True(Launch.Shown("helpText"));
        // Keeps the second block, the one the bridge should reach, to check where it ends up after
        // the landing.
        Block reached = game.Blocks()[1];

        game.DropPerfect();

        Assert.Equal(Stage.FirstTapping, game.Generator.CurrentStage);
        Assert.Equal(1, Statistic.statistic.Score);
        Assert.Equal("1", Launch.Text("score").text);
        // After the landing the reached block becomes the first one and moves to x = -10, and only
        // two blocks remain, so the scene shifts instead of growing.
        Assert.Same(reached, game.Blocks()[0]);
        Assert.Equal(-10, reached.transform.position.x);
        Assert.Equal(2, game.Blocks().Length);
        Assert.False(Launch.Shown("helpText"));
    }

    [Fact]
    public void PerfectDropsPayTheComboAndAnEdgeDropPaysOneAndResetsIt()
    {
        Launch game = new Launch();
        // Three perfect drops in a row pay 1, 2 and 3 coins, 6 in all.
        for (int i = 0; i < 3; i++)
        {
            game.DropPerfect();
        }
        Assert.Equal(1 + 2 + 3, Statistic.statistic.CoinsCount);
        Assert.Equal("Perfect! <color=\"#FFD952\">+3</color>", Launch.Text("floatingText").text);
        Animator coin = Scene.Find<Animator>("Coin");
        Assert.Equal("Coin_Up", coin.State);
        // The coin animation is parented to the hero and sits in its Coin_Up state.
        Assert.Same(Scene.Find<Transform>("Hero"), coin.transform.parent);

        // An offset of 0 lands on the edge: it pays one coin, 6 to 7, and resets the combo, so the
        // next perfect drop pays 1 again, 7 to 8.
        game.Drop(0);
        Assert.Equal(7, Statistic.statistic.CoinsCount);
        Assert.Equal("Almost dead! <color=\"#FFD952\">+1</color>", Launch.Text("floatingText").text);
        game.DropPerfect();
        Assert.Equal(8, Statistic.statistic.CoinsCount);
    }

    [Fact]
    public void TheDropOutcomeFollowsTheEdgeAndTheCentreWindow()
    {
        // Widths 4, 4, then 5: the menu block, then one of 4 and the rest of 5.
        Launch game = new Launch(null, () => Launch.SetField(Scene.Find<BlockGenerator>("BlockGenerator"), "blockTypesRange",
            new List<Vector3> { new Vector3(3, 4, 2), new Vector3(4, 5, 100) }));
        int basicTaps = 0;
        // BasicTap counts plain landings, which pay no coin.
        game.Generator.BasicTap += () => basicTaps++;

        game.Drop(1); // 1 from the centre of 4: still perfect
        Assert.Equal(1, Statistic.statistic.CoinsCount);
        game.Drop(1); // 1.5 from the centre of 5: a plain landing
        Assert.Equal(1, Statistic.statistic.CoinsCount);
        // Only the plain landing raised BasicTap; the perfect one did not.
        Assert.Equal(1, basicTaps);
        game.Drop(5); // the right edge
        // Coins run 1, 1, 2 because a perfect drop and an edge drop each pay one and a plain one
        // pays none, while every landing adds a point, so the score is 3.
        Assert.Equal(2, Statistic.statistic.CoinsCount);
        Assert.Equal(3, Statistic.statistic.Score);
    }

    [Fact]
    public void ADropAfterTheSticksLongestCountsAsTopDown()
    {
        Launch game = new Launch();
        List<string> taps = new List<string>();
        game.Generator.DownGrowingTap += () => taps.Add("growing");
        game.Generator.TopDownStickTap += () => taps.Add("top-down");

        game.Drop(1);
        // Passing true drops after the stick has reached its longest, so TopDownStickTap fires
        // instead of DownGrowingTap, and the drop still scores.
        game.Drop(1, true);

        Assert.Equal(new[] { "growing", "top-down" }, taps);
        Assert.Equal(2, Statistic.statistic.Score);
    }

    [Fact]
    public void AMissEndsTheRunAndSavesTheBestScore()
    {
        Launch game = new Launch();
        game.Drop(1);
        game.Drop(-1);

        Assert.Equal(Stage.Ended, game.Generator.CurrentStage);
        foreach (string shown in new[] { "restartButton", "resurrectButton", "shareButton", "menuButton" })
        {
            Assert.True(Launch.Shown(shown), shown);
        }
        // The resurrect button is shown in this run but cannot be clicked.
        Assert.False(Launch.Button("resurrectButton").interactable);
        Assert.Equal("Best: 1", Launch.Text("bestScore").text);
        Assert.Equal("Score: 1", Launch.Text("score").text);
        // The best score is written to statistic.xml in SaveDir as a MaxScore element.
        Assert.Contains("<MaxScore>1</MaxScore>", File.ReadAllText(Path.Combine(game.SaveDir, "statistic.xml")));
    }

    [Fact]
    public void RestartBeginsANewRunFromZero()
    {
        Launch game = new Launch();
        game.Drop(1);
        game.Drop(-1);
        game.Click("restartButton");
        game.ToFirstTapping();

        Assert.Equal(0, Statistic.statistic.Score);
        Assert.Equal("0", Launch.Text("score").text);
        // The new run's first block starts at x = -10, where a shifted block ends up.
        Assert.Equal(-10, game.Blocks()[0].transform.position.x);
        Assert.False(Launch.Shown("restartButton"));
    }

    [Fact]
    public void ResurrectCostsFiftyKeepsTheScoreAndWorksOnceARun()
    {
        // The setup action gives 200 coins before play, enough for the 50 that resurrecting costs.
        Launch game = new Launch(null, () => Statistic.statistic.CoinsCount = 200);
        game.Drop(1);
        // Taken after the landing and before the miss, to compare with where resurrection puts the
        // hero back.
        Vector3 from = Scene.Find<Transform>("Hero").position;
        game.Drop(-1);
        int coins = Statistic.statistic.CoinsCount;
        game.Click("resurrectButton");

        Assert.Equal(coins - 50, Statistic.statistic.CoinsCount);
        Assert.Equal(Stage.FirstTapping, game.Generator.CurrentStage);
        Assert.Equal(from.x, Scene.Find<Transform>("Hero").position.x);
        Assert.Equal("1", Launch.Text("score").text);
        game.Drop(1);
        Assert.Equal(2, Statistic.statistic.Score);

        // A second miss in the same run leaves the resurrect button disabled, and only a restart
        // enables it again.
        game.Drop(-1);
        Assert.False(Launch.Button("resurrectButton").interactable);
        game.Click("restartButton");
        game.Drop(-1);
        Assert.True(Launch.Button("resurrectButton").interactable);
    }

    [Fact]
    public void MenuReturnsWithTheBestScoreAndShowsAnAdOncePerNinetySeconds()
    {
        Launch game = new Launch();
        game.Drop(1);
        game.Drop(-1);
        game.Click("menuButton");

        Assert.Equal(Stage.MainMenu, game.Generator.CurrentStage);
        // Going to the menu resets the score to 0 while the best score stays at 1.
        Assert.Equal(0, Statistic.statistic.Score);
        Assert.Equal("Best: 1", Launch.Text("bestScore").text);
        Assert.True(Launch.Shown("tapToStartText"));
        game.Drop(-1);
        game.Click("menuButton");
        // A split count of 2 means the phrase appears exactly once, so the two menu returns showed
        // only one interstitial between them.
        Assert.Equal(2, game.Output.ToString().Split("[ads] interstitial shown").Length);

        // Even after 90 seconds, no new interstitial appears once ads are disabled; the count
        // stays 2.
        game.Wait(90);
        Statistic.statistic.IsAdvertisementDisabled = true;
        game.Drop(-1);
        game.Click("menuButton");
        Assert.Equal(2, game.Output.ToString().Split("[ads] interstitial shown").Length);
    }

    [Fact]
    public void ShareSendsTheScoreInAnAndroidIntent()
    {
        Launch game = new Launch();
        game.Drop(1);
        game.Drop(-1);
        game.Click("shareButton");

        // Sharing starts an Android SEND intent whose text carries the score, and it shows up in
        // the Output log.
        Assert.Contains("[android] startActivity action=android.intent.action.SEND | type=text/plain"
            + " | android.intent.extra.SUBJECT=My bridge score"
            + " | android.intent.extra.TEXT=I crossed 1 bridges! Can you beat it?", game.Output.ToString());
    }
}
