using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does: a launch with a save folder, the scene built and loaded, and
/// what the stand-ins print captured.
/// </summary>
public class Launch
{
    public readonly string SaveDir;
    public readonly StringWriter Output = new StringWriter();
    public readonly BlockGenerator Generator;

    public Launch(string saveDir = null, Action beforeLoad = null)
    {
        SaveDir = saveDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = SaveDir;
        // Statistic reads its file once a process, so each launch here loads the folder's file as it
        // would; a new folder gets an English one. Player() below is a real first launch.
        string file = Path.Combine(SaveDir, "statistic.xml");
        if (!File.Exists(file))
        {
            Directory.CreateDirectory(SaveDir);
            File.WriteAllText(file, "<Statistic><Language>English</Language></Statistic>");
        }
        Statistic.Load(file);
        StoreEvents.OnItemPurchased = null;
        Console.SetOut(Output);
        Scene.Build();
        if (beforeLoad != null)
        {
            beforeLoad();
        }
        Generator = Scene.Find<BlockGenerator>("BlockGenerator");
        Engine.Load();
        Engine.Frame();
    }

    /// <summary>
    /// Runs the player as its own process with the commands on standard input and returns what it
    /// printed.
    /// </summary>
    public static string Player(string saveDir, string commands, string lang = "C.UTF-8")
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        start.ArgumentList.Add(saveDir);
        start.Environment["LANG"] = lang;
        start.Environment["LC_ALL"] = lang;
        using (Process player = Process.Start(start))
        {
            player.ErrorDataReceived += (sender, e) => { };
            player.BeginErrorReadLine();
            player.StandardInput.Write(commands);
            player.StandardInput.Close();
            string output = player.StandardOutput.ReadToEnd();
            player.WaitForExit();
            return output;
        }
    }

    public static Text Text(string name) { return Scene.Find<Text>(name); }
    public static Button Button(string name) { return Scene.Find<Button>(name); }
    public static bool Shown(string name) { return Scene.Find<Transform>(name).gameObject.activeInHierarchy; }
    public static string Label(string button) { return Button(button).GetComponentInChildren<Text>().text; }

    public void Wait(double seconds)
    {
        for (int i = (int)Math.Round(seconds / Engine.FrameTime); i > 0; i--)
        {
            Engine.Frame();
        }
    }

    public void Click(string button)
    {
        Assert.True(Engine.Click(Button(button)), button + " could not be pressed");
    }

    public Block[] Blocks()
    {
        return Engine.FindAll<Block>(false).OrderBy(b => b.transform.position.x).ToArray();
    }

    /// <summary>
    /// From the menu or a new stick, runs to FirstTapping.
    /// </summary>
    public void ToFirstTapping()
    {
        if (Generator.CurrentStage == Stage.MainMenu)
        {
            Engine.Tap();
        }
        for (int i = 0; i < 500 && Generator.CurrentStage != Stage.FirstTapping; i++)
        {
            Engine.Frame();
        }
        Assert.Equal(Stage.FirstTapping, Generator.CurrentStage);
    }

    /// <summary>
    /// Grows a stick whose tip lands at the offset from the next block's left edge, drops it and
    /// runs until the next stick is due or the run has ended. The stick is 2 long after the tap and
    /// grows 1 each 0.1 s; a shrinking drop waits past its longest first.
    /// </summary>
    public void Drop(float offsetFromNextBlock, bool shrinking = false)
    {
        ToFirstTapping();
        Block from = Blocks()[0], to = Blocks()[1];
        float stickX = from.transform.position.x + from.GetTopSprite().rect.width;
        float length = to.transform.position.x + offsetFromNextBlock - stickX;
        float longest = 20 + 2 - from.GetTopSprite().rect.width; // the scene is 20 wide
        Engine.Tap();
        Wait(shrinking ? (longest - 2 + longest - length) / 10 : (length - 2) / 10);
        Engine.Tap();
        for (int i = 0; i < 500 && Generator.CurrentStage != Stage.FirstTapping && Generator.CurrentStage != Stage.Ended; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// A drop within the next block's centre window.
    /// </summary>
    public void DropPerfect()
    {
        ToFirstTapping();
        Drop((int)(Blocks()[1].GetTopSprite().rect.width / 2));
    }

    public static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
