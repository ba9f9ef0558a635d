/*
 * Drives the on-screen overlay from the block generator's stage changes: it hides the controls,
 * then shows the set for the menu, a running game or the end screen. Start fills the button texts
 * from Lang, hides every control and records the end-screen button positions. It then subscribes
 * to generator, statistic, hero-changer and button events, applies the saved mute setting and,
 * unless ads are disabled, loads a banner and an interstitial. The bottom panel holds a quest
 * panel and a donate panel that share one slot, tracked by isQuestShown and isQuestPanel. A
 * language switch rewrites every text through UpdateAllText.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Soomla.Store;
using GoogleMobileAds.Api;

public class UIManager : MonoBehaviour {
    [SerializeField] private BlockGenerator blockGenerator;
    [SerializeField] private HeroesChanger heroesChanger;
    [SerializeField] private TaskManager taskManager;

    // UI elements
    [SerializeField] private Button restartButton;
    [SerializeField] private Button menuButton;
    [SerializeField] private Button resurrectButton;
    [SerializeField] private Button shareButton;
    [SerializeField] private Text score;
    [SerializeField] private Text bestScore;
    [SerializeField] private Text logo;
    [SerializeField] private Text tapToStartText;
    [SerializeField] private Text helpText;
    [SerializeField] private Text coinsCount;
    [SerializeField] private FloatingText floatingText;
    [SerializeField] private Button prevCharacterButton;
    [SerializeField] private Button nextCharacterButton;
    [SerializeField] private Button buyCharacterButton;
    [SerializeField] private Button soundButton;
    [SerializeField] private Button questButton;
    [SerializeField] private Button langButton;
    [SerializeField] private Button donateButton;
    [SerializeField] private GameObject botGUIPanel;
    [SerializeField] private Sprite soundOnIcon;
    [SerializeField] private Sprite soundOffIcon;
    [SerializeField] private GameObject exclamationMark;

    [SerializeField] private RectTransform questPanel;
    [SerializeField] private RectTransform donatePanel;

    /// <summary>
    /// Coin price of a resurrection: shown in the resurrect button label, checked in
    /// CanResurrectHero and subtracted in ResurrectButton_Click.
    /// </summary>
    [SerializeField] private int ResurrectHeroCost = 50;
    // Starting positions
    private Vector3 menuButtonStartPos;
    /// <summary>
    /// Positions captured in Start and restored by HideUI, so the end-screen buttons come back
    /// where they began even if something moved them.
    /// </summary>
    private Vector3 resurrectButtonStartPos;
    private Vector3 shareButtonStartPos;

    private AudioSource backgroundMusic;
    /// <summary>
    /// Every AudioSource found when Start ran; sources created later are not touched by the sound
    /// button.
    /// </summary>
    private AudioSource[] allAudioSources;

    /// <summary>
    /// True while the bottom panel is slid up.
    /// </summary>
    private bool isQuestShown = false;
    /// <summary>
    /// True when the quest panel sits in the shown slot, false when the donate panel does;
    /// SwapDonateAndQuestPanels exchanges them.
    /// </summary>
    private bool isQuestPanel = true;
    private bool isRussian;

    /// <summary>
    /// Only created in Start when ads are enabled, so it stays null otherwise.
    /// </summary>
    private BannerView bannerViewAd;
    private InterstitialAd interstitialAd;
    /// <summary>
    /// Minimum seconds of Time.fixedTime between interstitial shows. lastFullAdShowTime starts at
    /// -1000 so the first menu return passes the check: 0 - (-1000) = 1000 &gt; 90.
    /// </summary>
    private float timeToShowAdAgain = 90.0f;
    private float lastFullAdShowTime = -1000.0f;

    /// <summary>
    /// Slides the bottom panel away and hides the banner, which is only made when ads were on at
    /// launch.
    /// </summary>
    public void DonationIsMade() {
        botGUIPanel.GetComponent<Animator>().Play("BotGUIPanel_Down");
        // Keeps the flag in step with the down animation, so the next quest or donate click slides
        // the panel up again.
        isQuestShown = false;
        if (bannerViewAd != null)
            bannerViewAd.Hide();
    }

    private void Awake() {
        // Runs in Awake so the strings are loaded before this component's Start reads them.
        Lang.SetLanguage(Statistic.statistic.Language);
    }

    // Use this for initialization
    private void Start () {
        // isRussian sets the language button's label, which names the language a click switches
        // to.
        isRussian = Lang.CurrentLang == GameLanguages.Russian;

        if (isRussian)
            langButton.GetComponentInChildren<Text>().text = "EN";
        else
            langButton.GetComponentInChildren<Text>().text = "RU";

        prevCharacterButton.GetComponentInChildren<Text>().text = Lang.GetString("prev");
        nextCharacterButton.GetComponentInChildren<Text>().text = Lang.GetString("next");
        restartButton.GetComponentInChildren<Text>().text = Lang.GetString("restart");
        // The cost is wrapped in a rich-text colour tag and placed into the localized format
        // string.
        resurrectButton.GetComponentInChildren<Text>().text =
            string.Format(Lang.GetString("resurrect_hero"), 
                          string.Format("<color=\"#FFD952\">{0}</color>", ResurrectHeroCost));
        shareButton.GetComponentInChildren<Text>().text = Lang.GetString("share_text");
        menuButton.GetComponentInChildren<Text>().text = Lang.GetString("menu");
        tapToStartText.GetComponentInChildren<Text>().text = Lang.GetString("tap_to_start");
        SetDonateButtonsText();

        backgroundMusic = GetComponent<AudioSource>();

        // Every menu and end-screen control starts hidden; StageChanged shows the right set once
        // the generator reports a stage.
        restartButton.gameObject.SetActive(false);
        resurrectButton.gameObject.SetActive(false);
        shareButton.gameObject.SetActive(false);
        menuButton.gameObject.SetActive(false);
        donateButton.gameObject.SetActive(false);
        bestScore.gameObject.SetActive(false);
        coinsCount.gameObject.SetActive(false);
        prevCharacterButton.gameObject.SetActive(false);
        nextCharacterButton.gameObject.SetActive(false);
        buyCharacterButton.gameObject.SetActive(false);
        soundButton.gameObject.SetActive(false);
        questButton.gameObject.SetActive(false);
        langButton.gameObject.SetActive(false);
        helpText.gameObject.SetActive(false);

        // Starting positions
        menuButtonStartPos = menuButton.GetComponent<RectTransform>().position;
        resurrectButtonStartPos = resurrectButton.GetComponent<RectTransform>().position;
        shareButtonStartPos = shareButton.GetComponent<RectTransform>().position;

        // Subscribes to stage changes and the second tap from the generator, score and coin
        // changes from Statistic, and buy-button toggling from the hero changer.
        blockGenerator.StageChanged += StageChanged;
        blockGenerator.SecondTap += SecondTap;
        Statistic.statistic.ScoreChanged += ScoreChanged;
        restartButton.onClick.AddListener(ButtonRestart_Click);
        resurrectButton.onClick.AddListener(ResurrectButton_Click);
        shareButton.onClick.AddListener(ShareButton_Click);
        menuButton.onClick.AddListener(ButtonMenu_Click);
        blockGenerator.ShowMessage += ShowMessage;
        prevCharacterButton.onClick.AddListener(ButtonPrev_Click);
        nextCharacterButton.onClick.AddListener(ButtonNext_Click);
        buyCharacterButton.onClick.AddListener(ButtonBuy_Click);
        heroesChanger.TriggerBuyButton += TriggerBuyButton;
        soundButton.onClick.AddListener(ButtonSound_Click);
        questButton.onClick.AddListener(ButtonQuest_Click);
        langButton.onClick.AddListener(LangButton_Click);
        donateButton.onClick.AddListener(DonateButton_Click);

        Statistic.statistic.CoinsCountChanged += CoinsCountChanged;

        allAudioSources = FindObjectsOfType<AudioSource>();

        // Applies the saved mute setting. The icon is switched only to the off sprite here;
        // otherwise the button keeps its existing sprite.
        if (!Statistic.statistic.IsSoundOn) {
            soundButton.gameObject.GetComponent<Image>().sprite = soundOffIcon;
            foreach (var audioSource in allAudioSources) {
                audioSource.mute = true;
            }
        }

        ShowNewTasksIconIfHasNewTasks();
        // Makes sure a bought hero is selected before the menu shows.
        GoToNearBoughtHero();

        // The banner and the first interstitial are only requested when ads are enabled; otherwise
        // bannerViewAd and interstitialAd stay null.
        if (!Statistic.statistic.IsAdvertisementDisabled) {
            bannerViewAd =
                new BannerView("ca-app-pub-0000000000000000/0000000000",
                               AdSize.SmartBanner, 
                               AdPosition.Top);
            AdRequest request =
                new AdRequest.Builder().Build();
            bannerViewAd.LoadAd(request);
            bannerViewAd.Show();
            RequestInterstitialAd();
        }

        SoomlaStore.Initialize(new StoreAsset());
    }

    /// <summary>
    /// Each interstitial is used once: the close handler destroys it and calls this again, so a
    /// fresh ad starts loading after every close.
    /// </summary>
    private void RequestInterstitialAd() {
        interstitialAd =
            new InterstitialAd("ca-app-pub-0000000000000000/1111111111");
        AdRequest request =
            new AdRequest.Builder().Build();
        interstitialAd.LoadAd(request);
        interstitialAd.AdClosed += HandleInterstitialClosed;
    }

    private void HandleInterstitialClosed(object sender, System.EventArgs args) {
        interstitialAd.Destroy();
        RequestInterstitialAd();
    }

    private void StageChanged() {
        // Every stage except Ended first hides all controls; Ended keeps the in-game score visible
        // and adds the end-screen controls to it.
        switch (blockGenerator.CurrentStage) {
            case Stage.MainMenu:
                
                // The menu shows the logo, best score, coins and the hero, sound, quest, language
                // and donate controls, and rechecks the new-tasks marker.
                HideUI();
                logo.gameObject.SetActive(true);
                bestScore.text =  string.Format("{0}: {1}", Lang.GetString("best"),
                                                Statistic.statistic.MaxScore);
                bestScore.gameObject.SetActive(true);
                tapToStartText.gameObject.SetActive(true);
                SetCoinsCountText();
                coinsCount.gameObject.SetActive(true);
                prevCharacterButton.gameObject.SetActive(true);
                nextCharacterButton.gameObject.SetActive(true);
                soundButton.gameObject.SetActive(true);
                questButton.gameObject.SetActive(true);
                langButton.gameObject.SetActive(true);
                donateButton.gameObject.SetActive(true);

                ShowNewTasksIconIfHasNewTasks();
                break;
            case Stage.Started:
                
                HideUI();
                GameStarted();
                
                break;
            // Starting from the menu uses the same setup as a restart.
            case Stage.StartingFromMenu:
                
                HideUI();
                GameStarted();
                
                break;
            case Stage.Ended:
                
                // Statistics are saved at the end of each run.
                Statistic.Save();
                GameEnded();
                
                break;
        }
    }

    /// <summary>
    /// Shows the help text and the score and drops the music volume to 0.02; GameEnded raises it
    /// back to 0.1. It also slides the bottom panel down if it is up and reselects a bought hero.
    /// </summary>
    private void GameStarted() {
        helpText.gameObject.SetActive(true);
        helpText.text = Lang.GetString("help_text");
        score.gameObject.SetActive(true);
        backgroundMusic.volume = 0.02f;
        if (isQuestShown) {
            botGUIPanel.GetComponent<Animator>().Play("BotGUIPanel_Down");
            isQuestShown = false;
        }

        GoToNearBoughtHero();
    }

    private void SecondTap() {
        // Only starts the hide animation; the object stays active until HelpText_AnimationEnd
        // runs.
        if (helpText.gameObject.activeSelf) {
            helpText.GetComponent<Animator>().Play("HelpText_Hide");
        }
    }

    private void HelpText_AnimationEnd() {
        helpText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Steps backwards with PrevHero until IsHeroBought is true; if the current hero is already
    /// bought, nothing changes.
    /// </summary>
    private void GoToNearBoughtHero() {
        while (!heroesChanger.IsHeroBought())
            heroesChanger.PrevHero();
    }

    private void GameEnded() {
        restartButton.gameObject.SetActive(true);
        resurrectButton.gameObject.SetActive(true);
        // The button is shown even when a resurrection is unaffordable or not allowed, but then it
        // cannot be clicked.
        resurrectButton.interactable = CanResurrectHero();
        shareButton.gameObject.SetActive(true);
        menuButton.gameObject.SetActive(true);

        bestScore.text =  string.Format("{0}: {1}", Lang.GetString("best"), Statistic.statistic.MaxScore);
        // The end screen labels the score, while ScoreChanged writes the bare number during play.
        score.text = string.Format("{0}: {1}", Lang.GetString("score"), Statistic.statistic.Score);
        bestScore.gameObject.SetActive(true);

        backgroundMusic.volume = 0.1f;
    }

    /// <summary>
    /// Hides every menu and end-screen control and resets the restart button's alpha to 1. It moves
    /// the end-screen buttons back to their Start positions and leaves the help text as it was.
    /// </summary>
    private void HideUI() {
        restartButton.gameObject.SetActive(false);
        restartButton.GetComponent<CanvasGroup>().alpha = 1.0f;
        menuButton.gameObject.SetActive(false);
        menuButton.GetComponent<RectTransform>().position = menuButtonStartPos;
        resurrectButton.gameObject.SetActive(false);
        resurrectButton.GetComponent<RectTransform>().position = resurrectButtonStartPos;
        shareButton.gameObject.SetActive(false);
        shareButton.GetComponent<RectTransform>().position = shareButtonStartPos;

        bestScore.gameObject.SetActive(false);
        logo.gameObject.SetActive(false);
        score.gameObject.SetActive(false);
        tapToStartText.gameObject.SetActive(false);
        coinsCount.gameObject.SetActive(false);
        prevCharacterButton.gameObject.SetActive(false);
        nextCharacterButton.gameObject.SetActive(false);
        buyCharacterButton.gameObject.SetActive(false);
        soundButton.gameObject.SetActive(false);
        questButton.gameObject.SetActive(false);
        langButton.gameObject.SetActive(false);
        donateButton.gameObject.SetActive(false);
    }

    private void ButtonRestart_Click() {
        blockGenerator.RestartGame();
    }

    /// <summary>
    /// Returns to the menu, then shows an interstitial only if ads are enabled, more than 90
    /// seconds of fixed time have passed since the last one, and one is loaded. For example, a last
    /// show at 100 s and a click at 150 s give 50 &gt; 90, which is false, so no ad shows. The null
    /// check is not needed when ads are disabled, because the first test short-circuits.
    /// </summary>
    private void ButtonMenu_Click() {
        blockGenerator.GoToMainMenu();

        if (!Statistic.statistic.IsAdvertisementDisabled
            && Time.fixedTime - lastFullAdShowTime > timeToShowAdAgain
            && interstitialAd.IsLoaded()) {
            lastFullAdShowTime = Time.fixedTime;
            interstitialAd.Show();
        }
    }

    private void ButtonPrev_Click() {
        heroesChanger.PrevHero();
    }

    private void ButtonNext_Click() {
        heroesChanger.NextHero();
    }

    private void ButtonBuy_Click() {
        heroesChanger.BuyHero();
        // Refreshes the coin text right after buying.
        SetCoinsCountText();
    }

    /// <summary>
    /// Called by the hero changer. When the button is shown, its label is the current hero's
    /// Description from the Stats entry.
    /// </summary>
    private void TriggerBuyButton(bool isShow) {
        buyCharacterButton.gameObject.SetActive(isShow);

        if (isShow) {
            buyCharacterButton.gameObject.GetComponentInChildren<Text>().text
                = heroesChanger.Stats[Statistic.statistic.CurrentHeroId].Description;
        }
    }

    /// <summary>
    /// Toggles and saves the sound flag, mutes or unmutes every source collected in Start, and
    /// swaps the icon to match.
    /// </summary>
    private void ButtonSound_Click() {
        Statistic.statistic.IsSoundOn = !Statistic.statistic.IsSoundOn;
        foreach (var audioSource in allAudioSources) {
            audioSource.mute = !Statistic.statistic.IsSoundOn;
        }
        if (Statistic.statistic.IsSoundOn) {
            soundButton.gameObject.GetComponent<Image>().sprite = soundOnIcon;
        } else {
            soundButton.gameObject.GetComponent<Image>().sprite = soundOffIcon;
        }
        Statistic.Save();
    }

    private void ButtonQuest_Click() {
        // Refreshes the coin text after the task manager call.
        taskManager.CompleteCompletedTasksAndAddNewTasks();
        SetCoinsCountText();

        // The panel slides down only if it is up and already showing quests. Otherwise it slides
        // up, and if the donate panel held the slot, the panels swap so the quests show. For
        // example, with donate showing (isQuestShown true, isQuestPanel false), the panel plays Up
        // and the panels swap.
        if (isQuestShown && isQuestPanel) {
            botGUIPanel.GetComponent<Animator>().Play("BotGUIPanel_Down");
            isQuestShown = false;
        } else {
            botGUIPanel.GetComponent<Animator>().Play("BotGUIPanel_Up");
            isQuestShown = true;
        }

        if (!isQuestPanel) {
            isQuestPanel = true;
            SwapDonateAndQuestPanels();
        }
    }

    private void ScoreChanged() {
        // During play the score shows as a bare number.
        score.text = string.Format("{0}", Statistic.statistic.Score);
    }

    private void ShowMessage(string text) {
        floatingText.Show(text);
    }

    private void ShowNewTasksIconIfHasNewTasks() {
        // The marker shows when a task is completed or when there are no current tasks.
        if (taskManager.CheckForCompletedTask() || Statistic.statistic.CurrentTasks.Count == 0) {
            exclamationMark.SetActive(true);
        } else {
            exclamationMark.SetActive(false);
        }
    }

    private void SetCoinsCountText() {
        // D3 pads the count to three digits, so 7 prints as 007; larger counts print in full.
        coinsCount.text = string.Format("{0:D3} {1}", Statistic.statistic.CoinsCount, Lang.GetString("coins"));
    }

    /// <summary>
    /// Rewrites every localized text after a language switch. Each hidden end-screen button is
    /// briefly activated while relabelled, because GetComponentInChildren skips inactive objects;
    /// each ends up hidden again.
    /// </summary>
    private void UpdateAllText() {
        SetCoinsCountText();
        bestScore.text =  string.Format("{0}: {1}", Lang.GetString("best"), Statistic.statistic.MaxScore);
        tapToStartText.text = Lang.GetString("tap_to_start");

        prevCharacterButton.GetComponentInChildren<Text>().text = Lang.GetString("prev");
        nextCharacterButton.GetComponentInChildren<Text>().text = Lang.GetString("next");
        restartButton.gameObject.SetActive(true);
        restartButton.GetComponentInChildren<Text>().text = Lang.GetString("restart");
        restartButton.gameObject.SetActive(false);
        resurrectButton.gameObject.SetActive(true);
        resurrectButton.GetComponentInChildren<Text>().text
            = string.Format(Lang.GetString("resurrect_hero"), 
                            string.Format("<color=\"#FFD952\">{0}</color>", ResurrectHeroCost));
        resurrectButton.gameObject.SetActive(false);
        shareButton.gameObject.SetActive(true);
        shareButton.GetComponentInChildren<Text>().text = Lang.GetString("share_text");
        shareButton.gameObject.SetActive(false);
        menuButton.gameObject.SetActive(true);
        menuButton.GetComponentInChildren<Text>().text = Lang.GetString("menu");
        menuButton.gameObject.SetActive(false);
        SetDonateButtonsText();

        // The buy button label is only refreshed while the button is visible.
        if (buyCharacterButton.IsActive()) {
            buyCharacterButton.gameObject.GetComponentInChildren<Text>().text
                = heroesChanger.Stats[Statistic.statistic.CurrentHeroId].Description;
        }

        taskManager.UpdateTasksText();
    }

    /// <summary>
    /// The language is set before UpdateAllText reads the strings. isRussian flips only afterwards,
    /// so until then it still names the old language.
    /// </summary>
    private void LangButton_Click() {
        Text buttonText = langButton.GetComponentInChildren<Text>();
        if (isRussian) {
            Lang.SetLanguage("English");
            buttonText.text = "RU";
        } else {
            Lang.SetLanguage("Russian");
            buttonText.text = "EN";
        }

        UpdateAllText();

        isRussian = !isRussian;
    }

    /// <summary>
    /// Needs enough coins and the generator's approval; for example, 49 coins against a cost of 50
    /// fails.
    /// </summary>
    private bool CanResurrectHero() {
        return Statistic.statistic.CoinsCount >= ResurrectHeroCost && blockGenerator.CanResurrectHero();
    }

    private void ResurrectButton_Click() {
        // Checks again before paying. It then takes the coins, restores the in-game overlay, shows
        // the kept score and asks the generator to resurrect.
        if (CanResurrectHero()) {
            Statistic.statistic.CoinsCount -= ResurrectHeroCost;
            HideUI();
            GameStarted();
            score.text = Statistic.statistic.Score.ToString();
            blockGenerator.ResurrectHero();
        }
    }

    /// <summary>
    /// Builds an Android ACTION_SEND intent with a plain-text subject and a body carrying the
    /// current score, through the Java bridge, and starts it from Unity's current activity.
    /// </summary>
    private void ShareButton_Click() {
        string subject = Lang.GetString("share_subject_text");
        string body = string.Format(Lang.GetString("share_body_text"), Statistic.statistic.Score);
        Debug.Log(subject + " " + body);

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra",
                                             intentClass.GetStatic<string>("EXTRA_SUBJECT"),
                                             subject);
        intentObject.Call<AndroidJavaObject>("putExtra",
                                             intentClass.GetStatic<string>("EXTRA_TEXT"),
                                             body);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }

    private void DonateButton_Click() {
        // Works like ButtonQuest_Click for the donate panel: the panel slides down only if donate
        // is already up; otherwise it slides up and the donate panel swaps into the slot if quests
        // held it.
        if (isQuestShown && !isQuestPanel) {
            botGUIPanel.GetComponent<Animator>().Play("BotGUIPanel_Down");
            isQuestShown = false;
        } else {
            botGUIPanel.GetComponent<Animator>().Play("BotGUIPanel_Up");
            isQuestShown = true;
        }

        if (isQuestPanel) {
            isQuestPanel = false;
            SwapDonateAndQuestPanels();
        }
    }

    /// <summary>
    /// Exchanges the two panels' world positions, so whichever held the visible slot moves to the
    /// other's place.
    /// </summary>
    private void SwapDonateAndQuestPanels() {
        Vector3 buffer = questPanel.position;
        questPanel.position = donatePanel.position;
        donatePanel.position = buffer;
    }

    private void CoinsCountChanged() {
        // Only updates the coin text while it is visible; SetCoinsCountText writes it again when
        // the menu shows.
        if (coinsCount.IsActive()) {
            coinsCount.text = string.Format("{0:D3} {1}", Statistic.statistic.CoinsCount, Lang.GetString("coins"));
        }
    }

    private void SetDonateButtonsText() {
        // Each DonateMoney under the donate panel refreshes its own text. GetComponentsInChildren
        // without includeInactive skips inactive children.
        foreach (DonateMoney item in donatePanel.gameObject.GetComponentsInChildren<DonateMoney>()) {
            item.UpdateText();
        }
    }
}
