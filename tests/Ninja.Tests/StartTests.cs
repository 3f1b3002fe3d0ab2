/*
 * Boots the game through GameHost on a temporary data folder whose save holds only a player-info
 * node, then drives it by text commands or taps and checks either the printed UI tree or live
 * scene objects. Each test builds its own folder through DataFolder, so no two tests share a save.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    // A new data folder whose save holds the given player info.
    static string DataFolder(JObject playerInfo)
    {
        // A GUID-named folder per call keeps every test on its own save file.
        string data = Path.Combine(Path.GetTempPath(), "ninja-start-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        // The save is a "Nodes" object keyed by node path, and here only the node at
        // PlayerController.PlayerInfoPath is written.
        var save = new JObject { ["Nodes"] = new JObject { [PlayerController.PlayerInfoPath] = playerInfo } };
        File.WriteAllText(Path.Combine(data, "save.json"), save.ToString());
        return data;
    }

    [Fact]
    public void StartReachesTheMainMenuOnASaveWithTheTutorialDone()
    {
        string data = DataFolder(new JObject { ["TutorialCompleted"] = true });

        var output = new StringWriter();
        var host = new GameHost(output);
        host.Boot(data);
        // Commands go in as text; "show" prints the UI tree to the StringWriter, which the assert
        // below searches after Quit.
        host.Run("wait 5");
        host.Run("show");
        host.Quit();

        Assert.Contains("/MainMenuWindow/", output.ToString());
        Assert.NotNull(Ninja.Game.StandaloneInstance.MainMenuView);
    }

    [Fact]
    public void PlayInTheSkinWindowStartsARoundWithNoMainMenuOpen()
    {
        string data = DataFolder(new JObject { ["TutorialCompleted"] = true });
        // Printed output is discarded because this test checks live objects and tap results, not
        // the show text.
        var host = new GameHost(TextWriter.Null);
        host.Boot(data);
        host.Wait(5);
        Assert.True(host.Tap("Level/UIRoot/MainMenuWindow/ChooseSkinButton"));
        host.Wait(2);
        Assert.True(host.Tap("Level/UIRoot/ChooseSkinWindow/PlayButton"));
        host.Wait(2);

        Ninja.Game game = Ninja.Game.StandaloneInstance;
        Assert.True(game.gameObject.activeInHierarchy);
        Assert.True(host.Tap("Level/UIRoot/GameInterfaceWindow/Taps/Left"));
        Assert.False(game.IsGameEnded);
        // A null result means no MainMenuView object is present in the scene while the round runs.
        Assert.Null(UnityEngine.Object.FindObjectOfType<MainMenuView>());
    }

    [Fact]
    public void AnOlderSaveWithOnlyTheGoldFieldKeepsItsGold()
    {
        // The player info carries only the lowercase "gold" field; the assert expects the menu's
        // gold label to show 500 from it.
        string data = DataFolder(new JObject { ["TutorialCompleted"] = true, ["gold"] = 500 });
        var output = new StringWriter();
        var host = new GameHost(output);
        host.Boot(data);
        host.Run("wait 5");
        host.Run("show");
        host.Quit();

        Assert.Contains("Level/UIRoot/MainMenuWindow/Currencies/Gold/Count = \"500\"", output.ToString());
    }
}
