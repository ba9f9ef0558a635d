using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds and loads the scene, then reads one command a line from standard input:
/// tap, click NAME, wait SECONDS, show, quit. The optional first argument is the save folder.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length > 0)
        {
            // This is set before the scene is built and loaded, so every Awake and Start already
            // sees the chosen folder.
            Application.persistentDataPath = args[0];
        }
        Scene.Build();
        BlockGenerator generator = Scene.Find<BlockGenerator>("BlockGenerator");
        // The handler is attached before Load, so a stage change raised from Awake or the first
        // Start is printed as well.
        generator.StageChanged += () => Console.WriteLine("stage: " + generator.CurrentStage);
        Engine.Load();
        // This first frame runs every Start, so the first screen shows the scene as it stands
        // after startup, not straight after Awake.
        Engine.Frame();
        Show(generator);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Splitting drops empty entries, so runs of spaces make no blank words, and a blank
            // line gives zero words and is skipped.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            switch (words[0])
            {
                case "quit":
                    return;
                case "tap":
                    Engine.Tap();
                    break;
                case "show":
                    Show(generator);
                    break;
                case "wait":
                    double seconds;
                    if (words.Length < 2 || !double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        Console.WriteLine("usage: wait SECONDS");
                        break;
                    }
                    // Seconds become whole frames of Engine.FrameTime, so wait 1 runs 50 frames;
                    // zero or a negative value rounds to 0 or less, and no frame runs.
                    for (long i = (long)Math.Round(seconds / Engine.FrameTime); i > 0; i--)
                    {
                        Engine.Frame();
                    }
                    break;
                case "click":
                    // Scene.Find searches inactive objects too, so a hidden button is found here
                    // and then refused by Engine.Click instead of being reported as missing.
                    Button button = words.Length < 2 ? null : Scene.Find<Button>(words[1]);
                    if (button == null)
                    {
                        // With no name given, the message reads "no button named".
                        Console.WriteLine("no button " + (words.Length < 2 ? "named" : words[1]));
                    }
                    else if (!Engine.Click(button))
                    {
                        Console.WriteLine("cannot press " + words[1] + ": not shown or disabled");
                    }
                    break;
                default:
                    Console.WriteLine("commands: tap, click NAME, wait SECONDS, show, quit");
                    break;
            }
        }
    }

    private static void Show(BlockGenerator generator)
    {
        Console.WriteLine("== screen (stage " + generator.CurrentStage + ") ==");
        // Scene.MakeButton names each button's label NAME plus "Label"; those labels are skipped
        // here and printed with their button below.
        foreach (Text text in Engine.FindAll<Text>(false).Where(t => !t.name.EndsWith("Label")))
        {
            Console.WriteLine("text " + text.name + ": " + text.text);
        }
        foreach (Button button in Engine.FindAll<Button>(false))
        {
            Text label = button.GetComponentInChildren<Text>();
            Image icon = button.GetComponent<Image>();
            // Only buttons with an Image get an icon; as Scene builds them, that is just
            // soundButton, which starts with SoundOn.
            Console.WriteLine("button " + button.name + ": " + (label == null ? "" : label.text)
                + (icon == null ? "" : "[icon " + icon.sprite.name + "]") + (button.interactable ? "" : " (disabled)"));
        }
        // Animators that are playing no state print nothing.
        foreach (Animator animator in Engine.FindAll<Animator>(false).Where(a => a.State != null))
        {
            Console.WriteLine("animator " + animator.name + ": " + animator.State);
        }
        SpriteRenderer hero = Scene.Find<SpriteRenderer>("Hero");
        // Scene.Find also finds an inactive hero, so the hero is printed only while it is active
        // in the hierarchy.
        if (hero.gameObject.activeInHierarchy)
        {
            Console.WriteLine("hero: x " + Number(hero.transform.position.x) + ", sprite " + hero.sprite.name + ", material " + hero.material.name);
        }
        foreach (Block block in Engine.FindAll<Block>(false))
        {
            float left = block.transform.position.x;
            // The right edge is the left x plus the width of the top sprite's rect, so a block at
            // 3 with a 2 wide sprite prints "3 to 5".
            Console.WriteLine("block " + block.name + ": " + Number(left) + " to " + Number(left + block.GetTopSprite().rect.width));
        }
        foreach (Stick stick in Engine.FindAll<Stick>(false))
        {
            Console.WriteLine("stick " + stick.name + ": x " + Number(stick.transform.position.x) + ", length "
                + Number(stick.transform.localScale.x) + ", angle " + Number(stick.transform.eulerAngles.z));
        }
    }

    private static string Number(float value)
    {
        // This format gives at most two decimals, no trailing zeros and always a dot: 2f prints
        // "2" and 3.14159f prints "3.14".
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
