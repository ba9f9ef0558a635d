/*
 * Builds the whole game scene in code before Engine.Load runs. It resets the Engine, loads the
 * sprite atlas, and creates the UI, the quest tasks, the coin packs, the hero and the block
 * generator, in that order. Last, it writes all of UIManager's serialized fields in one pass.
 * Serialized private fields are written by reflection through Set, so every name given there must
 * match a field exactly. Object names given here are the ones Find, the console and tests look up.
 * No Awake runs here, because Engine.Reset clears IsLoaded and AwakeTree does nothing until Load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene in code, as the engine would load it: one object per serialized reference
/// the scripts use, with their private fields set as the engine's loader would.
/// </summary>
public static class Scene
{
    /// <summary>
    /// This maps each atlas sprite by its name and is filled again on each Build; ToDictionary
    /// throws if two sprites share a name.
    /// </summary>
    private static Dictionary<string, Sprite> sprites;

    public static void Build()
    {
        // Reset comes first, so objects from an earlier Build are dropped and Awake stays off
        // until Engine.Load.
        Engine.Reset();
        sprites = Resources.LoadAll<Sprite>("Sprites/Atlas").ToDictionary(s => s.name);

        GameObject ui = new GameObject("UIManager", typeof(UIManager), typeof(AudioSource));
        // The two sound icons are plain sprites, not taken from the atlas.
        Sprite soundOn = new Sprite { name = "SoundOn" }, soundOff = new Sprite { name = "SoundOff" };
        Dictionary<string, object> uiFields = new Dictionary<string, object>();
        // Each name here is both the object's name and the UIManager field it goes into;
        // MakeButton also gives each button a child Text label.
        foreach (string name in new[] { "restartButton", "menuButton", "resurrectButton", "shareButton", "prevCharacterButton",
            "nextCharacterButton", "buyCharacterButton", "soundButton", "questButton", "langButton", "donateButton" })
        {
            uiFields[name] = MakeButton(name, null);
        }
        // Only soundButton gets an Image, so it is the only button Program.Show prints with an
        // icon.
        Find<Button>("restartButton").gameObject.AddComponent<CanvasGroup>();
        Find<Button>("soundButton").gameObject.AddComponent<Image>().sprite = soundOn;
        foreach (string name in new[] { "score", "bestScore", "logo", "tapToStartText", "coinsCount" })
        {
            uiFields[name] = MakeUi(name, null, typeof(Text)).GetComponent<Text>();
        }
        Find<Text>("logo").text = "Logo";
        // The 0.5 s HelpText_Hide clip names TurnOff as its end event, so once the clip has played
        // that long, Engine's RunAnimators sends TurnOff to this object, which carries
        // TurnOffControlMethod.
        GameObject help = MakeUi("helpText", null, typeof(Text), typeof(Animator), typeof(TurnOffControlMethod));
        help.GetComponent<Animator>().AddClip("HelpText_Hide", "TurnOff", 0.5f);
        uiFields["helpText"] = help.GetComponent<Text>();
        uiFields["floatingText"] = MakeUi("floatingText", null, typeof(Text), typeof(Animator), typeof(CanvasGroup), typeof(FloatingText))
            .GetComponent<FloatingText>();
        // The panel object itself is the UIManager field, while questPanel and donatePanel are
        // created as its children.
        GameObject panel = MakeUi("botGUIPanel", null, typeof(Animator));
        uiFields["botGUIPanel"] = panel;
        // The cast works because MakeUi lists RectTransform among the components of every UI
        // object.
        RectTransform questPanel = (RectTransform)MakeUi("questPanel", panel.transform).transform;
        RectTransform donatePanel = (RectTransform)MakeUi("donatePanel", panel.transform).transform;
        donatePanel.position = new Vector3(0, -10, 0);
        uiFields["questPanel"] = questPanel;
        uiFields["donatePanel"] = donatePanel;
        // The quest button's "!" mark is a child of questButton.
        GameObject mark = MakeUi("exclamationMark", Find<Button>("questButton").transform, typeof(Text));
        mark.GetComponent<Text>().text = "!";
        uiFields["exclamationMark"] = mark;
        uiFields["soundOnIcon"] = soundOn;
        uiFields["soundOffIcon"] = soundOff;
        // Engine.Click writes EventSystem.current.currentSelectedGameObject, and Engine.Reset set
        // current to null; this is the scene's one EventSystem.
        new GameObject("EventSystem", typeof(EventSystem));

        TaskManager tasks = BuildTasks(questPanel);
        UIManager manager = ui.GetComponent<UIManager>();
        // The coins and dollars arrays are paired by index: coins_1000 costs 0.99, coins_3000
        // costs 1.99 and coins_5000 costs 2.99. The loop runs over coins.Length, so dollars needs
        // at least as many entries.
        int[] coins = { 1000, 3000, 5000 };
        float[] dollars = { 0.99f, 1.99f, 2.99f };
        for (int i = 0; i < coins.Length; i++)
        {
            Button pack = MakeButton("coins_" + coins[i], donatePanel);
            // Each pack's object name and its itemId are the same string, and every pack shares
            // the one UIManager.
            Set(pack.gameObject.AddComponent<DonateMoney>(), "moneyForAdd", coins[i], "itemId", "coins_" + coins[i],
                "purchaseCostInDollars", dollars[i], "manager", manager);
        }

        // The hero is built first because the generator's "hero" field takes it.
        GameObject hero = BuildHero();
        BlockGenerator generator = BuildGenerator(hero);
        uiFields["blockGenerator"] = generator;
        uiFields["heroesChanger"] = hero.GetComponent<HeroesChanger>();
        uiFields["taskManager"] = tasks;
        // Each dictionary entry becomes a name and value pair for Set, so "score" followed by its
        // Text sits next to every other entry.
        Set(manager, uiFields.SelectMany(f => new[] { f.Key, f.Value }).ToArray());
    }

    /// <summary>
    /// A component of the given type on an object of that name, active or not.
    /// </summary>
    public static T Find<T>(string name) where T : Component
    {
        // This returns the first match in creation order, null when no object has that name, and
        // the earliest object when names repeat.
        return Engine.FindAll<T>(true).FirstOrDefault(c => c.name == name);
    }

    /// <summary>
    /// Builds three quest lines, each with an Animator and a child Text, plus the task prefabs the
    /// TaskManager picks from.
    /// </summary>
    private static TaskManager BuildTasks(Transform questPanel)
    {
        TaskManager manager = new GameObject("TaskManager", typeof(TaskManager)).GetComponent<TaskManager>();
        List<GameObject> lines = new List<GameObject>();
        for (int i = 1; i <= 3; i++)
        {
            GameObject line = MakeUi("questLine" + i, questPanel, typeof(Animator));
            MakeUi("questLine" + i + "Text", line.transform, typeof(Text));
            lines.Add(line);
        }
        GameObject holder = new GameObject("TaskPrefabs");
        // The holder is made inactive before any task joins it. Awake then skips the tasks, and
        // Engine.FindAll(false) never lists them.
        holder.SetActive(false);
        // Each id matches its position in the list, and every needs list names an earlier id: task
        // 4 needs task 0, task 5 needs 1, and task 6 needs 2.
        List<Task> tasks = new List<Task>
        {
            MakeTask<PerfectRowTask>(holder, 0, 10, true, null, "countToComplete", 1),
            MakeTask<AlmostDeadRow>(holder, 1, 20, true, null, "countToComplete", 1),
            MakeTask<TopDownStickRowTask>(holder, 2, 15, true, null, "countToComplete", 1),
            MakeTask<BestScoreTask>(holder, 3, 10, true, null, "countToComplete", 3, "minScoreToAdd", 0),
            MakeTask<PerfectRowTask>(holder, 4, 30, true, new List<int> { 0 }, "countToComplete", 3),
            MakeTask<AlmostDeadRow>(holder, 5, 40, true, new List<int> { 1 }, "countToComplete", 2),
            MakeTask<TopDownStickRowTask>(holder, 6, 30, true, new List<int> { 2 }, "countToComplete", 2),
            MakeTask<BestScoreTask>(holder, 7, 25, true, null, "countToComplete", 10, "minScoreToAdd", 3),
            MakeTask<PerfectRowTask>(holder, 8, 5, false, null, "countToComplete", 2),
            MakeTask<AlmostDeadRow>(holder, 9, 5, false, null, "countToComplete", 3),
            MakeTask<TopDownStickRowTask>(holder, 10, 5, false, null, "countToComplete", 3),
        };
        Set(manager, "tasks", tasks, "currentTasksContainer", lines);
        return manager;
    }

    /// <summary>
    /// Sets the fields every task shares, then the pairs for this type. A null needs list becomes
    /// an empty list, and the object is named type plus id, such as "PerfectRowTask4".
    /// </summary>
    private static T MakeTask<T>(GameObject holder, int id, int reward, bool showOnce, List<int> needs, params object[] fields)
        where T : Task
    {
        GameObject task = new GameObject(typeof(T).Name + id, typeof(T));
        task.transform.parent = holder.transform;
        T component = task.GetComponent<T>();
        Set(component, "id", id, "reward", reward, "isShowOnlyOnce", showOnce, "needCompletedTasksId", needs ?? new List<int>());
        Set(component, fields);
        return component;
    }

    private static GameObject BuildHero()
    {
        GameObject hero = new GameObject("Hero", typeof(Animator), typeof(AudioSource), typeof(Rigidbody2D),
            typeof(SpriteRenderer), typeof(ReSkinAnimation), typeof(HeroesChanger));
        hero.transform.position = new Vector3(0, 1, 0);
        // Kinematic, the hero's body ignores gravity and forces, so it stays at y 1 until a script
        // changes it.
        hero.GetComponent<Rigidbody2D>().isKinematic = true;
        // The Idle clip has no end event and a length of 0. While Idle plays, RunAnimators sets
        // the renderer to Character_0 every frame.
        hero.GetComponent<Animator>().AddClip("Idle", null, 0, sprites["Character_0"]);
        hero.GetComponent<Animator>().Play("Idle");
        HeroesChanger changer = hero.GetComponent<HeroesChanger>();
        changer.NormalSpriteMat = new Material { name = "Normal" };
        changer.HideSpriteMat = new Material { name = "Hide" };
        // Only the first two heroes are ready from the start; the list index is the hero's index.
        changer.Stats = new List<HeroStats>
        {
            new HeroStats { Cost = 10, IsReadyFromStart = true },
            new HeroStats { Cost = 0, IsReadyFromStart = true },
            new HeroStats { Cost = 100 },
            new HeroStats { Cost = 300 },
        };
        SpriteRenderer renderer = hero.GetComponent<SpriteRenderer>();
        renderer.sprite = sprites["Character_0"];
        renderer.material = changer.NormalSpriteMat;
        return hero;
    }

    private static BlockGenerator BuildGenerator(GameObject hero)
    {
        GameObject root = new GameObject("BlockGenerator", typeof(BlockGenerator), typeof(AudioSource));
        // Six pooled blocks, each with its top renderer on itself and its bottom renderer on a
        // child. No sprite is set here.
        for (int i = 0; i < 6; i++)
        {
            GameObject block = new GameObject("Block" + i, typeof(Block), typeof(SpriteRenderer));
            block.transform.parent = root.transform;
            GameObject bottom = new GameObject("Block" + i + "Bottom", typeof(SpriteRenderer));
            bottom.transform.parent = block.transform;
            Set(block.GetComponent<Block>(), "topRenderer", block.GetComponent<SpriteRenderer>(),
                "bottomRenderer", bottom.GetComponent<SpriteRenderer>());
        }
        // Four sticks start at y 0.5 with the atlas Stick sprite.
        for (int i = 0; i < 4; i++)
        {
            GameObject stick = new GameObject("Stick" + i, typeof(Stick), typeof(SpriteRenderer));
            stick.transform.parent = root.transform;
            stick.transform.position = new Vector3(0, 0.5f, 0);
            stick.GetComponent<SpriteRenderer>().sprite = sprites["Stick"];
        }
        GameObject decor = new GameObject("Decor");
        // The coin model starts inactive. Its 0.5 s Coin_Up clip sends TurnOff when it ends, just
        // as helpText does.
        GameObject coin = new GameObject("Coin", typeof(SpriteRenderer), typeof(Animator), typeof(TurnOffControlMethod));
        coin.GetComponent<SpriteRenderer>().sprite = sprites["Coin"];
        coin.GetComponent<Animator>().AddClip("Coin_Up", "TurnOff", 0.5f);
        coin.SetActive(false);
        GameObject water = new GameObject("Water", typeof(MeshRenderer), typeof(LineRenderer), typeof(Collider2D),
            typeof(Buoyancy2D), typeof(SetSortingLayer));
        water.transform.position = new Vector3(0, -6, 0);
        Set(water.GetComponent<SetSortingLayer>(), "SortingOrder", 5, "SortingLayerName", "Water");

        BlockGenerator generator = root.GetComponent<BlockGenerator>();
        // The pairs follow the field types: startPoint and the grow timings are floats, and
        // blockTypesRange is a list of Vector3.
        Set(generator, "minRange", 3, "startPoint", -10f, "width", 20, "decor", decor.transform, "hero", hero,
            "resetDecorAt", -100, "spawnDecorPosAfterReset", 0, "buoyancy2D", water.GetComponent<Buoyancy2D>(),
            "bridgeFalls", new AudioClip { name = "BridgeFalls" }, "completeStage", new AudioClip { name = "CompleteStage" },
            "growStickEveryNSecMin", 0.1f, "growStickEveryNSecMax", 0.1f, "growStickAt", 1f,
            "blockTypesRange", new List<Vector3> { new Vector3(3, 5, 5), new Vector3(1, 5, 20) }, "coinModel", coin);
        return generator;
    }

    private static Button MakeButton(string name, Transform parent)
    {
        GameObject button = MakeUi(name, parent, typeof(Button));
        // The "Label" suffix here is the one Program.Show filters out of its text list.
        MakeUi(name + "Label", button.transform, typeof(Text));
        return button.GetComponent<Button>();
    }

    private static GameObject MakeUi(string name, Transform parent, params Type[] components)
    {
        // RectTransform is put at the front of the component types, so every UI object has one for
        // the casts above.
        GameObject ui = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        // A null parent leaves the object at the root.
        ui.transform.parent = parent;
        return ui;
    }

    /// <summary>
    /// Sets fields by name, private ones of base classes too, from name and value pairs.
    /// </summary>
    private static void Set(object target, params object[] pairs)
    {
        for (int i = 0; i < pairs.Length; i += 2)
        {
            FieldInfo field = null;
            // The loop climbs base types until a type declares the field. A name that no type
            // declares reaches null past object and throws a NullReferenceException; an odd number
            // of entries in pairs throws on pairs[i + 1].
            for (Type type = target.GetType(); field == null; type = type.BaseType)
            {
                field = type.GetField((string)pairs[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            field.SetValue(target, pairs[i + 1]);
        }
    }
}
