/*
 * Checks what comes up at launch: language strings looked up from a resource, the main menu's
 * initial screen, and that one tap starts a run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void LangReadsRussianFromTheResourceAndGivesEmptyForUnknownKeys()
    {
        // The Launch instance is built only for its setup and is never used.
        new Launch();
        Lang.SetLanguage("Russian");
        Assert.Equal(GameLanguages.Russian, Lang.CurrentLang);
        Assert.Equal("Заново", Lang.GetString("restart"));
        // An unknown key gives an empty string.
        Assert.Equal("", Lang.GetString("no_such_key"));
    }

    [Fact]
    public void MainMenuComesUpAndATapStartsARun()
    {
        Launch game = new Launch();
        Assert.Equal(Stage.MainMenu, game.Generator.CurrentStage);
        Assert.True(Launch.Shown("logo"));
        Assert.Equal("Best: 0", Launch.Text("bestScore").text);
        // The coin count is shown padded with zeros to three digits.
        Assert.Equal("000 coins", Launch.Text("coinsCount").text);
        Assert.True(Launch.Shown("tapToStartText"));
        foreach (string shown in new[] { "prevCharacterButton", "nextCharacterButton", "soundButton", "questButton", "langButton", "donateButton" })
        {
            Assert.True(Launch.Shown(shown), shown);
        }
        foreach (string hidden in new[] { "restartButton", "resurrectButton", "shareButton", "menuButton" })
        {
            Assert.False(Launch.Shown(hidden), hidden);
        }
        Assert.Contains("[ads] banner shown", game.Output.ToString());

        Engine.Tap();
        // One second after the tap the stage has moved to FirstTapping, with two blocks in the
        // scene.
        game.Wait(1);
        Assert.Equal(Stage.FirstTapping, game.Generator.CurrentStage);
        Assert.Equal(2, game.Blocks().Length);
    }
}
