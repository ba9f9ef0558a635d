/*
 * Drives the menu as a player would and checks hero choice and buying, the sound and language
 * toggles, quests, the coin store, saved progress and the water's sorting layer. Each test builds
 * a scene through Launch, often seeding Statistic.statistic in the beforeLoad callback so the
 * values are set before the scene loads. It then clicks buttons by object name, runs frames or
 * taps, and asserts on Statistic fields, UI texts, printed output and the saved statistic.xml. A
 * second Launch on the same SaveDir stands for the next start of the game, and Launch.Player runs
 * the separate player process on a folder.
 */
using System.IO;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Reads the file as it is on disk, so asserts on it show what a later launch would load.
    /// </summary>
    private static string Saved(Launch game)
    {
        return File.ReadAllText(Path.Combine(game.SaveDir, "statistic.xml"));
    }

    [Fact]
    public void HeroesWrapLockedOnesAreBoughtWithCoinsOrARatingAndRunsStepBackToAnOwnedOne()
    {
        // 150 coins are enough for a 100-coin hero but not for the 300-coin one.
        Launch game = new Launch(null, () => Statistic.statistic.CoinsCount = 150);
        SpriteRenderer hero = Scene.Find<SpriteRenderer>("Hero");
        // Stepping back lands on id 3, a locked hero drawn with the Hide material; stepping
        // forward from it below wraps to 0.
        game.Click("prevCharacterButton");
        Assert.Equal(3, Statistic.statistic.CurrentHeroId);
        Assert.Equal("Character_3", hero.sprite.name);
        Assert.Equal("Hide", hero.material.name);
        Assert.Equal("Buy for <color=\"#FFD952\">300</color>", Launch.Label("buyCharacterButton"));
        // 300 is more than the 150 held, so the press changes nothing: coins stay 150 and the hero
        // stays hidden.
        game.Click("buyCharacterButton");
        Assert.Equal(150, Statistic.statistic.CoinsCount);
        Assert.Equal("Hide", hero.material.name);

        game.Click("nextCharacterButton");
        Assert.Equal(0, Statistic.statistic.CurrentHeroId);
        Assert.False(Launch.Shown("buyCharacterButton"));
        game.Click("nextCharacterButton");
        // Hero 1 is unlocked by a rating instead of coins: the press prints the address through
        // OpenURL and unhides the hero.
        Assert.Equal("Rate the game", Launch.Label("buyCharacterButton"));
        game.Click("buyCharacterButton");
        Assert.Contains("[url] https://", game.Output.ToString());
        Assert.Equal("Normal", hero.material.name);
        game.Click("nextCharacterButton");
        // Hero 2 costs 100, so 150 - 100 = 50 coins are left, and the file already holds it as
        // both current and bought.
        game.Click("buyCharacterButton");
        Assert.Equal(50, Statistic.statistic.CoinsCount);
        Assert.Contains("<CurrentHeroId>2</CurrentHeroId>", Saved(game));
        Assert.Contains("<BoughtHeroesId>2</BoughtHeroesId>", Saved(game));

        game.Click("nextCharacterButton");
        game.Click("soundButton"); // saves while the locked hero is shown
        // A relaunch on the same folder. game.Click finds buttons by name in whatever scene is
        // current, so from here it drives the new one.
        new Launch(game.SaveDir);
        Assert.Equal(2, Statistic.statistic.CurrentHeroId);
        game.Click("nextCharacterButton");
        // Starting a run while locked hero 3 is shown keeps hero 2 as current and puts its sprite
        // back on the Hero.
        Engine.Tap();
        Engine.Frame();
        Assert.Equal(2, Statistic.statistic.CurrentHeroId);
        Assert.Equal("Character_2", Scene.Find<SpriteRenderer>("Hero").sprite.name);
    }

    [Fact]
    public void SoundButtonMutesEverySourceAndIsRemembered()
    {
        Launch game = new Launch();
        game.Click("soundButton");
        Assert.All(Engine.FindAll<AudioSource>(true), source => Assert.True(source.mute));
        Assert.Equal("SoundOff", Launch.Button("soundButton").GetComponent<Image>().sprite.name);
        game.Click("soundButton");
        Assert.All(Engine.FindAll<AudioSource>(true), source => Assert.False(source.mute));
        game.Click("soundButton");

        new Launch(game.SaveDir);
        Assert.All(Engine.FindAll<AudioSource>(true), source => Assert.True(source.mute));
        Assert.Equal("SoundOff", Launch.Button("soundButton").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void LanguageButtonSwitchesEveryTextAndIsRemembered()
    {
        Launch game = new Launch(null, () => Statistic.statistic.CurrentTasks.AddRange(new[] { 0, 1, 2 }));
        game.Click("langButton");
        Assert.Equal("EN", Launch.Label("langButton"));
        Assert.Equal("Рекорд: 0", Launch.Text("bestScore").text);
        Assert.Equal("Нажми, чтобы начать", Launch.Text("tapToStartText").text);
        Assert.Equal("Сделай 1 идеальных мостов подряд <color=\"#FFD952\">+10</color>", Launch.Text("questLine1Text").text);
        Assert.Equal("<color=\"#FFD952\">1000</color> монет за <color=\"#6AD65C\">0.99$</color>", Launch.Label("coins_1000"));

        new Launch(game.SaveDir);
        Assert.Equal("Рекорд: 0", Launch.Text("bestScore").text);
        game.Click("langButton");
        Assert.Equal("RU", Launch.Label("langButton"));
        Assert.Equal("Best: 0", Launch.Text("bestScore").text);
        Assert.Equal("Prev", Launch.Label("prevCharacterButton"));
    }

    [Fact]
    public void AFirstLaunchFollowsTheSystemLanguage()
    {
        // The -ru folder has no statistic.xml, because Launch writes one only into its own folder,
        // so the player process starts as a first launch under a Russian locale.
        string output = Launch.Player(new Launch().SaveDir + "-ru", "quit\n", "ru_RU.UTF-8");
        Assert.Contains("text bestScore: Рекорд: 0", output);
    }

    [Fact]
    public void QuestsCountPlayAndPayTheirRewardsFromThePanel()
    {
        Launch game = new Launch(null, () => Statistic.statistic.CurrentTasks.AddRange(new[] { 0, 1, 2 }));
        Assert.False(Launch.Shown("exclamationMark"));
        // A perfect drop, a drop on the next block's left edge, a shrinking drop one unit past it,
        // and a drop one unit short of it; the asserts below expect tasks 0, 1 and 2 to be done.
        game.DropPerfect();
        game.Drop(0);
        game.Drop(1, true);
        game.Drop(-1);
        game.Click("menuButton");
        Assert.True(Launch.Shown("exclamationMark"));
        int coins = Statistic.statistic.CoinsCount;

        game.Click("questButton");
        // One press pays all three rewards, 10 + 20 + 15 = 45 coins, and raises the panel.
        Assert.Equal(coins + 10 + 20 + 15, Statistic.statistic.CoinsCount);
        Assert.Equal(new[] { 0, 1, 2 }, Statistic.statistic.CompletedTasks.OrderBy(i => i));
        Assert.Equal("BotGUIPanel_Up", Scene.Find<Animator>("botGUIPanel").State);
        game.Click("langButton"); // while the lines wait for their new tasks
        // 1.6 s of frames lets the emptied lines take new tasks with ids above 2, and their text
        // comes out in the language picked meanwhile.
        game.Wait(1.6);
        Assert.DoesNotContain(Statistic.statistic.CurrentTasks, id => id <= 2);
        Assert.Contains("<CompletedTasks>2</CompletedTasks>", Saved(game));
        Assert.Matches("[а-я]", Launch.Text("questLine1Text").text);
        game.Click("questButton");
        Assert.Equal("BotGUIPanel_Down", Scene.Find<Animator>("botGUIPanel").State);
    }

    [Fact]
    public void AClaimedQuestLeavesItsLineEmptyWhenNoOtherTaskCanBeOffered()
    {
        Launch game = new Launch(null, () =>
        {
            // Tasks 0 to 7 done and a best score of 10 leave, as the test expects, no new task to
            // fill a claimed line.
            Statistic.statistic.CompletedTasks.AddRange(Enumerable.Range(0, 8));
            Statistic.statistic.MaxScore = 10;
            Statistic.statistic.CurrentTasks.AddRange(new[] { 8, 9, 10 }); // the repeatable ones
        });
        game.DropPerfect();
        game.DropPerfect();
        game.Drop(-1);
        game.Click("menuButton");
        int coins = Statistic.statistic.CoinsCount;
        game.Click("questButton");
        game.Wait(1.6);
        // Only task 8 is paid, 5 coins. Its slot becomes -1, which the line shows as empty text
        // and which survives the relaunch below.
        Assert.Equal(coins + 5, Statistic.statistic.CoinsCount);
        Assert.Equal(new[] { -1, 9, 10 }, Statistic.statistic.CurrentTasks);
        Assert.Equal("", Launch.Text("questLine1Text").text);
        Assert.Contains("<CompletedTasks>8</CompletedTasks>", Saved(game));

        new Launch(game.SaveDir);
        Assert.Equal("", Launch.Text("questLine1Text").text);
        Assert.StartsWith("Land on", Launch.Text("questLine2Text").text);
    }

    [Fact]
    public void ATaskIsOfferedOnlyOnceItsPrerequisitesAndScoreWindowAllowIt()
    {
        new Launch();
        Task perfectOnce = Scene.Find<Task>("PerfectRowTask0"), needsIt = Scene.Find<Task>("PerfectRowTask4");
        Task repeatable = Scene.Find<Task>("PerfectRowTask8"), best = Scene.Find<Task>("BestScoreTask7");
        Statistic.statistic.CurrentTasks.Clear();
        Assert.False(needsIt.CanAdd());
        Assert.False(best.CanAdd()); // best score 0 is under its minimum of 3
        // With task 0 done, task 0 is no longer offered, task 4, which needs it, now is,
        // repeatable task 8 still is, and a best of 3 reaches task 7's minimum.
        Statistic.statistic.CompletedTasks.AddRange(new[] { 0, 8 });
        Statistic.statistic.MaxScore = 3;
        Assert.False(perfectOnce.CanAdd());
        Assert.True(needsIt.CanAdd());
        Assert.True(repeatable.CanAdd());
        Assert.True(best.CanAdd());
        Statistic.statistic.CurrentTasks.Add(8);
        Assert.False(repeatable.CanAdd());
        // A best score of 10 is past task 7's window, so the task is no longer offered but counts
        // as completed.
        Statistic.statistic.MaxScore = 10;
        Assert.False(best.CanAdd());
        Assert.True(best.IsCompleted());
    }

    [Fact]
    public void CoinPacksAreOnlyCreditedByAPurchaseEventEvenWhenAdsWereOffAtLaunch()
    {
        Launch game = new Launch();
        Vector3 questAt = Scene.Find<RectTransform>("questPanel").position;
        game.Click("donateButton");
        Assert.Equal("BotGUIPanel_Up", Scene.Find<Animator>("botGUIPanel").State);
        Assert.Equal(questAt.y, Scene.Find<RectTransform>("donatePanel").position.y);
        // Pressing a pack only asks the store, which prints that it was not paid, and no coins are
        // added.
        game.Click("coins_1000");
        Assert.Contains("[store] coins_1000: not paid", game.Output.ToString());
        Assert.Equal(0, Statistic.statistic.CoinsCount);

        // Raising the purchase event directly credits 3000 coins, turns ads off, lowers the panel
        // and hides the banner.
        StoreEvents.OnItemPurchased(StoreAsset.COINS_3000_PACK, "");
        Assert.Equal(3000, Statistic.statistic.CoinsCount);
        Assert.True(Statistic.statistic.IsAdvertisementDisabled);
        Assert.Equal("BotGUIPanel_Down", Scene.Find<Animator>("botGUIPanel").State);
        Assert.Contains("[ads] banner hidden", game.Output.ToString());
        game.Click("soundButton"); // a save point

        // Launch clears OnItemPurchased before building, so the event here reaches the handler the
        // new scene registers: 3000 + 1000 = 4000. With ads saved as off, nothing about ads is
        // printed at load.
        game = new Launch(game.SaveDir);
        Assert.DoesNotContain("[ads]", game.Output.ToString());
        StoreEvents.OnItemPurchased(StoreAsset.COINS_1000_PACK, "");
        Assert.Equal(4000, Statistic.statistic.CoinsCount);
    }

    [Fact]
    public void ProgressComesBackAtTheNextLaunchAndAnUnreadableFileStartsFresh()
    {
        Launch game = new Launch(null, () => Statistic.statistic.CurrentTasks.AddRange(new[] { 3, 4, 5 }));
        game.DropPerfect();
        game.Drop(-1);

        // The perfect drop and the -1 drop left a best of 1 and one coin, and the seeded task 3
        // shows on the first line.
        string output = Launch.Player(game.SaveDir, "show\n");
        Assert.Contains("text bestScore: Best: 1", output);
        Assert.Contains("text coinsCount: 001 coins", output);
        Assert.Contains("text questLine1Text: Reach a best score of 3", output);

        File.WriteAllText(Path.Combine(game.SaveDir, "statistic.xml"), "not xml");
        // An unreadable file gives a fresh start: best 0 and the English start text.
        output = Launch.Player(game.SaveDir, "");
        Assert.Contains("text bestScore: Best: 0", output);
        Assert.Contains("text tapToStartText: Tap to start", output);
    }

    [Fact]
    public void WaterIsPutOnItsSortingLayerAtLoad()
    {
        new Launch();
        foreach (Renderer renderer in new Renderer[] { Scene.Find<MeshRenderer>("Water"), Scene.Find<LineRenderer>("Water") })
        {
            Assert.Equal("Water", renderer.sortingLayerName);
            Assert.Equal(5, renderer.sortingOrder);
        }
    }
}
