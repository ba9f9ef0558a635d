using System;
using System.IO;
using System.Linq;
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
        // A new process would run Statistic's static constructor again; this launch does the same.
        typeof(Statistic).TypeInitializer.Invoke(null, null);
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
    /// lets the walk (and a fall) finish. The stick is 2 long after the tap and grows 1 each 0.1 s.
    /// </summary>
    public void Drop(float offsetFromNextBlock)
    {
        ToFirstTapping();
        Block from = Blocks()[0], to = Blocks()[1];
        float stickX = from.transform.position.x + from.GetTopSprite().rect.width;
        float length = to.transform.position.x + offsetFromNextBlock - stickX;
        Engine.Tap();
        Wait((length - 2) / 10);
        Engine.Tap();
        for (int i = 0; i < 500 && Generator.CurrentStage != Stage.FirstTapping && Generator.CurrentStage != Stage.Ended; i++)
        {
            Engine.Frame();
        }
    }

    public static float NextBlockWidth()
    {
        return Engine.FindAll<Block>(false).OrderBy(b => b.transform.position.x).ElementAt(1).GetTopSprite().rect.width;
    }
}
