using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartReachesTheMainMenuOnASaveWithTheTutorialDone()
    {
        string data = Path.Combine(Path.GetTempPath(), "ninja-start-" + Guid.NewGuid().ToString("N"));
        EngineHost.PersistentDataPath = data;
        Directory.CreateDirectory(data);
        var save = new JObject { ["Nodes"] = new JObject { [PlayerController.PlayerInfoPath] = new JObject { ["TutorialCompleted"] = true } } };
        File.WriteAllText(PlayersManager.SaveFile, save.ToString());

        var output = new StringWriter();
        var host = new GameHost(output);
        host.Boot(data);
        host.Run("wait 5");
        host.Run("show");
        host.Quit();

        Assert.Contains("/MainMenuWindow/", output.ToString());
        Assert.NotNull(Ninja.Game.StandaloneInstance.MainMenuView);
    }
}
