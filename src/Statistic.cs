/*
 * Holds the player's saved progress in one shared instance, loaded from statistic.xml under the
 * persistent data path when the type is first used and written back by Save. A missing file gives
 * a fresh instance whose language is taken from the system language. Any exception while loading
 * gives a fresh instance with default values. The Score and CoinsCount setters raise change
 * events, and a new best score is saved at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

[XmlRoot("Statistic")]
public class Statistic
{
    private static Statistic _statistic;
    private int _score = 0;
    private int _coinsCount = 0;
    private int _maxScore = 0;
    private int _currentHeroId = 0;
    private bool _isAdvertisementDisabled = false;
    private bool _isSoundOn = true;

    private string _language = "English";
    private List<int> _boughtHeroesId = new List<int>();
    private List<int> _completedTasks = new List<int>();
    private List<int> _currentTasks = new List<int>();

    public event VoidAction ScoreChanged;
    public event VoidAction MaxScoreChanged;
    public event VoidAction CoinsCountChanged;

    /// <summary>
    /// Load replaces the instance this returns, so a reference taken earlier can point at the old
    /// one.
    /// </summary>
    public static Statistic statistic{ get { return _statistic; } }

    /// <summary>
    /// Score is left out of the XML, so only MaxScore survives a restart.
    /// </summary>
    [XmlIgnore]
    public int Score
    {
        set
        {
            _score = value;
            // With MaxScore 10, setting 12 raises MaxScoreChanged, saves, then raises
            // ScoreChanged; setting 8 only raises ScoreChanged.
            if (_score > _maxScore)
            {
                _maxScore = _score;
                if (MaxScoreChanged != null)
                {
                    MaxScoreChanged();
                }
                Save();
            }
            if (ScoreChanged!=null)
            {
                ScoreChanged();
            }
        }
        get { return _score; }
    }
    [XmlElement]
    public int MaxScore { set { _maxScore = value; } get { return _maxScore; } }
    [XmlElement]
    public int CoinsCount
    {
        set
        {
            _coinsCount = value;
            if (CoinsCountChanged != null)
            {
                CoinsCountChanged();
            }
        }
        get { return _coinsCount; }
    }
    [XmlElement]
    public bool IsSoundOn { set { _isSoundOn = value; }get { return _isSoundOn;} }
    [XmlElement]
    public int CurrentHeroId { set { _currentHeroId = value; } get { return _currentHeroId; } }
    [XmlElement]
    public string Language { set { _language = value; } get { return _language; } }
    [XmlElement]
    public List<int> BoughtHeroesId {set {_boughtHeroesId = value;} get {return _boughtHeroesId;}}
    [XmlElement]
    public List<int> CompletedTasks { set { _completedTasks = value; } get { return _completedTasks; } }
    [XmlElement]
    public List<int> CurrentTasks { set { _currentTasks = value; } get { return _currentTasks; } }
    [XmlElement]
    public bool IsAdvertisementDisabled { set { _isAdvertisementDisabled = value; } get { return _isAdvertisementDisabled; } }

    /// <summary>
    /// Private, so other code cannot create instances and must go through statistic.
    /// </summary>
    private Statistic()
    {
    }
    static Statistic()
    {
        try
        {
            string filePath = Path.Combine(Application.persistentDataPath, "statistic.xml");
            if (File.Exists(filePath))
            {
                Load(filePath);
                Debug.Log("Loaded");
            }
            else
            {
                _statistic = new Statistic();
                // Runs only when no file exists; Russian is the one language mapped, and every
                // other language falls back to English.
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.Russian: _statistic.Language = "Russian"; break;
                    default: _statistic.Language = "English"; break;
                }
            }
        }
        catch(Exception er)
        {
            _statistic = new Statistic();
            Debug.Log(er.Message);
        }
    }
    public static void Save(string path = null)
    {
        if (path == null)
        {
            path = Path.Combine(Application.persistentDataPath, "statistic.xml");
        }
        XmlSerializer serializer = new XmlSerializer(typeof(Statistic));
        // FileMode.Create replaces any existing file, so each save rewrites the whole snapshot.
        using (FileStream fs = new FileStream(path, FileMode.Create))
        {
            serializer.Serialize(fs, _statistic);
        }
        Debug.Log(path);
    }
    public static void Load(string path = null)
    {
        if (path == null)
        {
            path = Path.Combine(Application.persistentDataPath, "statistic.xml");
        }
        XmlSerializer serializer = new XmlSerializer(typeof(Statistic));
        using (FileStream fs = new FileStream(path, FileMode.Open))
        {
            // The loaded object replaces the shared instance outright; handlers subscribed to the
            // old instance's events stay on the old one.
            Statistic statisticCopy = serializer.Deserialize(fs) as Statistic;
            if (statisticCopy != null)
            {
                Debug.Log(statisticCopy.MaxScore);
            }

            _statistic = statisticCopy;
        }
    }
}
