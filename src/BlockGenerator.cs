using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BlockGenerator : MonoBehaviour 
{
    #region fields
    public event VoidAction StageChanged;
    public event VoidAction BridgeCompleted;
    public event VoidAction PerfectTap;
    public event VoidAction AlmostDeadTap;
    public event VoidAction DownGrowingTap;
    public event VoidAction TopDownStickTap;
    public event VoidAction BasicTap;
    public event VoidAction SecondTap;
    public event VoidAction ResetCombo;
    public event VoidAction ResetScore;
    public event OneParamAction ShowMessage; 

    [SerializeField]
    private int minRange = 8; //minimal value for range between two ceils (including size of first ceil and last index in range)
    [SerializeField]
    private float startPoint; //position of coordinate of true left ceil
    [SerializeField]
    private int width; //total width of map
    [SerializeField]
    private float heroPositionRemoveAt = -100; //coordinate where we can remove hero
    [SerializeField]
    private Transform decor; //container for bg
    [SerializeField]
    private GameObject hero; //reference to hero model
    [SerializeField]
    private int resetDecorAt;
    [SerializeField]
    private int spawnDecorPosAfterReset;
    [SerializeField]
    private Buoyancy2D buoyancy2D;
    [SerializeField]
    private AudioClip bridgeFalls;
    [SerializeField]
    private AudioClip completeStage;

    //incapsulated properties
    public Stage CurrentStage
    {
        get { return currentStage; }
    }

    private Stage _currentStage;
    /// <summary>
    /// Every assignment raises StageChanged, even when the value is unchanged, so listeners must
    /// cope with repeated notifications.
    /// </summary>
    private Stage currentStage
    {
        get
        {
            return _currentStage;
        }
        set
        {
            _currentStage = value;
            if (StageChanged != null)
                StageChanged();
        }
    }

    //animation parameters
    [SerializeField]
    private int decorMoveAt = 8;//speed with wich we change bg pos
    [SerializeField]
    private float timeToMove = 1; //second we are lerping from point A to point B
    [SerializeField]
    private float timeToMoveNext = 0.2f; //second we are lerping from point A to point B
    [SerializeField]
    private float growStickEveryNSecMin = 0.03f; //how fast grows stick min
    [SerializeField]
    private float growStickEveryNSecMax = 0.03f; //how fast grows stick max
    [SerializeField]
    private int growStickStepsFromMinToMax = 30; //steps from min to max grow speed for stick
    [SerializeField]
    private float growStickAt = 3; //how fast stick grows

    //atlas parameters
    [SerializeField]
    private string atlasName = "Atlas";
    [SerializeField]
    private string blocksName = "Ground_"; //name prefix for all blocks

    //references
    [SerializeField]
    private List<Vector3> blockTypesRange; //for range 2 - 6 - 2

    //sprites data (to int)
    private List<SpritePack> sprites = new List<SpritePack>();
    [SerializeField]
    private GameObject coinModel;
    //gameobjects to move
    private Block blockFrom, blockTo;
    private Stick stick, oldStick;
    private AudioSource audioSource;
    private AudioSource heroAudioSource;

    //position for lerp
    private Vector2 posToMoveBlockFrom; //position to which block will move back
    private Vector2 posToMoveBlockTo; //position to which block will move to left (from)
    private Vector2 posToMoveDecor; //position to which decor will move to left
    private Vector2 posToMoveStick; //position to which stick will move to left
    private Vector2 posToMoveOldStick;
    private Vector2 posToMoveHero; //position to which hero will move to right
    //default position (for lerp)
    private Vector2 posToMoveBlockFromOld;
    private Vector2 posToMoveBlockToOld;
    private Vector2 posToMoveDecorOld;
    private Vector2 posToMoveStickOld;
    private Vector2 posToMoveOldStickOld;
    private Vector2 posToMoveHeroOld;
    //rotation for stick
    private Quaternion rotationFrom, rotationTo;

    //tapping management
    private bool isStickGrows = true;

    //animation management
    private float timeStartedLerping; //time wich game in when lerp started
    private bool isHeroDies = false; //if this stick pos is not in a range for block to

    //pooling 
    Queue<Block> blocksQueue = new Queue<Block>(); //queue of blocks 
    Queue<Stick> sticksQueue = new Queue<Stick>(); //queue of sticks

    //score and other gameplay
    private Vector2 heroStartPos; //hero start pos for spawning
    private Vector2 decorStartPos; //decor start pos for spawning
    private int combo; //combo multipkessier will increse only if user tapped strictly in centre! (color is yello))
    

    private int currentBlockTypeIndex;
    private int currentBlockTypeLeft;

    private Vector2 lastHeroPosition;
    private bool isAlreadyResurrected;
    private bool showCoin;

    #endregion


   
    /// <summary>
    /// Shifts the live blocks and sticks left by width so they leave the view, then sets Started,
    /// which rebuilds the first block on the next Update.
    /// </summary>
    public void RestartGame()
    {
        Vector2 posDiff = new Vector2(width, 0); //moving back left by this number of parameter
        // The block type sequence must restart here, otherwise a new run would continue the
        // previous run's type progression.
        ResetBlockType();
        blockFrom.gameObject.SetActive(false);
        blocksQueue.Enqueue(blockFrom);
        // blockFrom is queued while still referenced, so the Started stage dequeues it or another
        // pooled block and reassigns blockFrom.
        blockFrom.transform.position = (Vector2)blockFrom.transform.position - posDiff;
        isAlreadyResurrected = false;
        if (blockTo != null)
        {
            blockTo.gameObject.SetActive(false);
            blocksQueue.Enqueue(blockTo);
            blockTo.transform.position = (Vector2)blockTo.transform.position - posDiff;
        }

        // stick is assumed non-null here, so RestartGame must only follow at least one tap; after
        // GoToMainMenu the stick is null.
        stick.transform.position = (Vector2)stick.transform.position - posDiff;

        if (oldStick != null)
            oldStick.transform.position = (Vector2)oldStick.transform.position - posDiff;

        if (hero.gameObject.activeSelf)
        {
            SetHeroDefault();
        }
        currentStage = Stage.Started;
    }

    /// <summary>
    /// Returns every pooled object except blockFrom to its queue and puts blockFrom, centred on x =
    /// 0, under the hero for the menu.
    /// </summary>
    public void GoToMainMenu()
    {
        ResetBlockType();
        SetHeroDefault();
        decor.transform.position = decorStartPos;
        hero.transform.position = new Vector2(0, heroStartPos.y);
        hero.SetActive(true);
        isAlreadyResurrected = false;

        Statistic.statistic.Score = 0;
        if (ResetScore != null)
            ResetScore();

        if (blockTo != null)
        {
            blockTo.gameObject.SetActive(false);
            blocksQueue.Enqueue(blockTo);
            blockTo = null;
        }

        if (stick != null)
        {
            stick.gameObject.SetActive(false);
            sticksQueue.Enqueue(stick);
            stick = null;
        }

        if (oldStick != null)
        {
            oldStick.gameObject.SetActive(false);
            sticksQueue.Enqueue(oldStick);
            oldStick = null;
        }

        // The pool must hold at least one free block, or Dequeue throws when blockFrom is null.
        if (blockFrom == null)
            blockFrom = blocksQueue.Dequeue();
        blockFrom.SetSprite(GetRandomSprite());
        blockFrom.gameObject.SetActive(true);
        // Offsetting by half the top sprite width centres the block on 0, e.g. a width of 6 places
        // it at -3.
        blockFrom.transform.position = new Vector2(-blockFrom.GetTopSprite().rect.width / 2, blockFrom.transform.position.y);

        currentStage = Stage.MainMenu;
    }

    public bool CanResurrectHero()
    {
        return !isAlreadyResurrected;
    }

    /// <summary>
    /// Returns the hero to where he stood before the walk and swaps the sticks, so the fallen stick
    /// becomes oldStick and a fresh one is grown from FirstTapping.
    /// </summary>
    public void ResurrectHero()
    {
        combo = 0;
        isAlreadyResurrected = true;

        SetHeroDefault();
        hero.SetActive(true);
        hero.transform.position = lastHeroPosition;

        // If no old stick exists, one is taken from the pool so the swap always leaves a stick in
        // stick; the pool must not be empty.
        if (oldStick == null)
            oldStick = sticksQueue.Dequeue();

        var tempStick = oldStick;
        oldStick = stick;
        stick = tempStick;

        currentStage = Stage.FirstTapping;
    }

    #region UnityFunctions
    /// <summary>
    /// The pools and sprites must be loaded before GoToMainMenu, because it dequeues a block and
    /// picks a random sprite.
    /// </summary>
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        heroAudioSource = hero.GetComponent<AudioSource>();
        LoadSprites();
        LoadInnerBlockToQueue();
        LoadInnerSticksToQueue();
        heroStartPos = hero.transform.position;
        decorStartPos = decor.transform.position;
        //start at true place
        GoToMainMenu();


    }

    void Update()
    {
        switch (currentStage)
        {
            case Stage.MainMenu:
                if (Input.GetMouseButtonDown(0))
                {
                    // Taps that land on a selected UI element (menu buttons) must not start the
                    // game.
                    if (EventSystem.current.currentSelectedGameObject != null)
                        return;
                    //0 block pos
                    posToMoveBlockFrom = new Vector2(startPoint, blockFrom.transform.position.y); //0 pos by default so we dont need to recalc this
                    posToMoveBlockFromOld = blockFrom.transform.position; //0 pos by default so we dont need to recalc this
                    //hero pos
                    posToMoveHero = new Vector2(posToMoveBlockFrom.x + blockFrom.GetTopSprite().rect.width / 2, hero.transform.position.y); //center of first top block
                    posToMoveHeroOld = hero.transform.position;
                    //we must remember the time we started the lerping
                    timeStartedLerping = Time.time;
                    //and we change current stage to moving
                    currentStage = Stage.StartingFromMenu;
                }
                break;
            case Stage.StartingFromMenu:
                break;
            case Stage.Started:
                // Started runs for only one frame: it resets score and combo, places the first
                // block at startPoint with the hero at its centre, then goes straight to
                // CreatingNext.
                combo = 0; //we must in 1 mind at any time
                //start at level 0
                hero.gameObject.SetActive(true);
                decor.transform.position = decorStartPos;
                Statistic.statistic.Score = 0;
                if (ResetScore != null)
                    ResetScore();
                if (ResetCombo != null)
                    ResetCombo();
                // After RestartGame, blockFrom is queued at the tail, so whichever block is at the
                // head is reused here.
                blockFrom = blocksQueue.Dequeue();
                blockFrom.gameObject.transform.position =
                    new Vector2(startPoint, blockFrom.gameObject.transform.position.y);
                blockFrom.SetSprite(GetRandomSprite());
                blockFrom.gameObject.SetActive(true);
                hero.transform.position = new Vector2(
                    blockFrom.transform.position.x + blockFrom.GetTopSprite().rect.width / 2, hero.transform.position.y);
                currentStage = Stage.CreatingNext;
                break;
            case Stage.CreatingNext:
                SpritePack randBlockTypeTo = GetRandomSprite();
                blockTo = blocksQueue.Dequeue();
                // The next block spawns just past the right edge (startPoint + width + 1) and
                // slides in during MovingNext.
                blockTo.gameObject.transform.position = new Vector2(startPoint + width + 1,
                    blockTo.gameObject.transform.position.y);
                posToMoveBlockToOld = blockTo.gameObject.transform.position;
                posToMoveBlockTo = new Vector2(
                    GetRandomRangeFromStartPoint(blockFrom.GetTopSprite(), randBlockTypeTo.SpriteTop),
                    blockTo.gameObject.transform.position.y);
                blockTo.SetSprite(randBlockTypeTo);
                blockTo.gameObject.SetActive(true);

                //we must remember the time we started the lerping
                timeStartedLerping = Time.time;
                //and we change current stage to moving
                currentStage = Stage.MovingNext;
                break;
            case Stage.MovingNext:
                break;
            case Stage.FirstTapping: //we have to tap first time and start to grow stick
                if (Input.GetMouseButtonDown(0))
                {
                    //create new
                    if (stick != null)
                    {
                        // Only two sticks stay visible at once: the one before last goes back to
                        // the pool as the new one is dequeued.
                        if (oldStick != null)
                        {
                            oldStick.gameObject.SetActive(false);
                            sticksQueue.Enqueue(oldStick);
                        }

                        oldStick = stick;
                    }

                    stick = sticksQueue.Dequeue();
                    stick.gameObject.transform.position = new Vector2(
                        blockFrom.gameObject.transform.position.x + blockFrom.GetTopSprite().rect.width,
                        stick.gameObject.transform.position.y);
                    // The stick starts vertical (90 degrees) and grows along its local x scale;
                    // RotatingStick later lays it flat by subtracting 90 degrees.
                    stick.gameObject.transform.eulerAngles = new Vector3(0, 0, 90); //90 degrees
                    stick.gameObject.transform.localScale = new Vector3(1, 1, 1);
                    stick.gameObject.SetActive(true);

                    //we must remember the time we started the stick growing
                    timeStartedLerping = Time.time;
                    //start growing
                    isStickGrows = true;
                    // The grow interval moves from Min to Max as the score rises and stays fixed
                    // once the score reaches growStickStepsFromMinToMax, because Lerp clamps t to
                    // 1; e.g. score 15 of 30 steps gives the midpoint.
                    float time = Mathf.Lerp(growStickEveryNSecMin, growStickEveryNSecMax,
                        (float)Statistic.statistic.Score / growStickStepsFromMinToMax);
                    audioSource.Play();
                    // GrowStick repeats until CancelGrowingStick cancels it on the second tap.
                    InvokeRepeating("GrowStick", 0, time);
                    //and we change current stage to moving
                    currentStage = Stage.SecondTapping;
                }
                break;
            case Stage.SecondTapping:
                if (Input.GetMouseButtonDown(0))
                {
                    audioSource.Stop();
                    audioSource.PlayOneShot(bridgeFalls);
                    CancelGrowingStick();
                    if(SecondTap!= null)
                        SecondTap();
                }
                break;
            case Stage.RotatingStick:
                break;
            case Stage.MovingHero:
                break;
            case Stage.HeroDying:
                // The flag ensures the physics enable runs once; HeroDying in FixedUpdate waits
                // for it to clear before going to Ended.
                if (isHeroDies)
                {
                    Rigidbody2D rb2d = hero.GetComponent<Rigidbody2D>();
                    rb2d.isKinematic = false;
                    rb2d.WakeUp();
                    isHeroDies = false;
                }
                break;
            case Stage.MovingBoth:
                break;
            case Stage.MoveEnded:
                // Runs after MovingBoth: the old left block leaves through the pool and the block
                // just reached becomes blockFrom.
                blockFrom.gameObject.SetActive(false);
                blocksQueue.Enqueue(blockFrom); //block is invisibe so enqueue
                blockFrom = blockTo;
                currentStage = Stage.CreatingNext; //we can spawn new element
                break;
            case Stage.Ended:
                // Once the falling hero drops below heroPositionRemoveAt, he is reset and hidden.
                if (hero.activeSelf)
                {
                    if (hero.transform.position.y < heroPositionRemoveAt)
                        SetHeroDefault();
                }
                break;
        }
    }

    void FixedUpdate()
    {
        switch (currentStage) //just for performance reason
        {
            case Stage.StartingFromMenu:
                float timeSinceStarteddMovingFromMenu = Time.time - timeStartedLerping; //calculating time passed since started
                float percentageMovedFromMenu = timeSinceStarteddMovingFromMenu / timeToMoveNext; //calculating percentage - 0 to 1 (0% - 100%)

                blockFrom.transform.position = Vector2.Lerp(posToMoveBlockFromOld, posToMoveBlockFrom, percentageMovedFromMenu);
                hero.transform.position = Vector2.Lerp(posToMoveHeroOld, posToMoveHero, percentageMovedFromMenu);
                if (percentageMovedFromMenu >= 1) //100%
                {
                    // Flooring snaps the position to whole units, so later edge and centre
                    // comparisons with the stick tip use integer coordinates.
                    blockFrom.transform.position = new Vector2(Mathf.FloorToInt(posToMoveBlockFrom.x), posToMoveBlockFrom.y);
                    combo = 0;
                    if (ResetCombo != null)
                        ResetCombo();
                    //end of moving
                    currentStage = Stage.CreatingNext;
                }
                break;
            case Stage.MovingBoth:
                float timeSinceStarteddMovingBoth = Time.time - timeStartedLerping; //calculating time passed since started
                float percentageMovedBoth = timeSinceStarteddMovingBoth / timeToMove; //calculating percentage - 0 to 1 (0% - 100%)

                blockTo.transform.position = Vector2.Lerp(posToMoveBlockToOld, posToMoveBlockTo, percentageMovedBoth);
                blockFrom.transform.position = Vector2.Lerp(posToMoveBlockFromOld, posToMoveBlockFrom, percentageMovedBoth);
                decor.transform.position = Vector2.Lerp(posToMoveDecorOld, posToMoveDecor, percentageMovedBoth);
                stick.transform.position = Vector2.Lerp(posToMoveStickOld, posToMoveStick, percentageMovedBoth);
                hero.transform.position = Vector2.Lerp(posToMoveHeroOld, posToMoveHero, percentageMovedBoth);
                if (oldStick != null)
                    oldStick.transform.position = Vector2.Lerp(posToMoveOldStickOld, posToMoveOldStick, percentageMovedBoth);

                if (percentageMovedBoth >= 1) //100%
                {
                    blockTo.transform.position = new Vector2(Mathf.FloorToInt(posToMoveBlockTo.x), posToMoveBlockTo.y);
                        //small fix for float unprecision

                    if (decor.transform.position.x < resetDecorAt)
                    {
                        decor.transform.position = new Vector2(spawnDecorPosAfterReset, decor.transform.position.y);
                    }

                    //end of moving
                    currentStage = Stage.MoveEnded;
                }
                break;

            case Stage.MovingNext:
                float timeSinceStartedMovingNext = Time.time - timeStartedLerping; //calculating time passed since started
                float percentageMovedNext = timeSinceStartedMovingNext / timeToMoveNext; //calculating percentage - 0 to 1 (0% - 100%)

                blockTo.transform.position = Vector2.Lerp(posToMoveBlockToOld, posToMoveBlockTo, percentageMovedNext);
                if (percentageMovedNext >= 1) //100%
                {
                    blockTo.transform.position = new Vector2(Mathf.FloorToInt(posToMoveBlockTo.x), posToMoveBlockTo.y); //small fix for float unprecision
                    //end of moving
                    currentStage = Stage.FirstTapping;
                }
                break;
            case Stage.RotatingStick:
                float timeSinceStarteddRotating = Time.time - timeStartedLerping; //calculating time passed since started
                float percentageRotated = timeSinceStarteddRotating / timeToMoveNext; //calculating percentage - 0 to 1 (0% - 100%)

                stick.transform.rotation = Quaternion.Lerp(rotationFrom, rotationTo, percentageRotated);
                if (percentageRotated >= 1)
                {
                    //we must remember the time we started the lerping
                    timeStartedLerping = Time.time;
                    posToMoveHeroOld = hero.transform.position;

                    // The stick tip x is its pivot x plus its length (x scale), since the stick
                    // pivots at its left end after rotation.
                    float stickTipX = stick.transform.position.x + stick.transform.localScale.x;
                    //behaviour based on current score position
                    if (stickTipX >= blockTo.transform.position.x &&
                        stickTipX <= (blockTo.transform.position.x + blockTo.GetTopSprite().rect.width))
                    //on block
                    {
                        posToMoveHero = new Vector2(blockTo.transform.position.x + blockTo.GetTopSprite().rect.width / 2, hero.transform.position.y); //center of first top block
                        //check for perfect tap
                        if (stickTipX == blockTo.transform.position.x || stickTipX == blockTo.transform.position.x + blockTo.GetTopSprite().rect.width) //on right/left edge
                        {
                            combo = 0;
                            if (ResetCombo != null)
                                ResetCombo();
                            if (ShowMessage != null)
                            {
                                showCoin = true;
                                ShowMessage(string.Format("{0}<color=\"#FFD952\">+1</color>",Lang.GetString("almost_dead")));
                            }
                            if (AlmostDeadTap != null)
                                AlmostDeadTap();
                            Statistic.statistic.CoinsCount += 1;
                        }
                        else
                        {
                            // A tip within 1 unit of the block centre is perfect; each one in a
                            // row adds one to combo and pays combo coins, e.g. three in a row pay
                            // 1+2+3.
                            if (stickTipX >= blockTo.transform.position.x + blockTo.GetTopSprite().rect.width / 2 - 1 &&
                                stickTipX <= blockTo.transform.position.x + blockTo.GetTopSprite().rect.width / 2 + 1) //in the centre!
                            {
                                //increase combo!!!!
                                combo++;
                                if (ShowMessage != null)
                                {
                                    showCoin = true;
                                    ShowMessage(string.Format("{1}<color=\"#FFD952\">+{0}</color>",combo,Lang.GetString("perfect")));
                                }
                                if (PerfectTap != null)
                                    PerfectTap();
                                Statistic.statistic.CoinsCount += combo;
                            }
                            else
                            {
                                if(BasicTap != null)
                                    BasicTap();
                                combo = 0;
                                if (ResetCombo != null)
                                    ResetCombo();
                            }
                        }
                        
                        // isStickGrows tells whether the stick was released while growing or while
                        // shrinking back after passing its maximum length.
                        if (DownGrowingTap != null && isStickGrows)
                            DownGrowingTap();
                        if (TopDownStickTap != null && !isStickGrows)
                            TopDownStickTap();
                    }
                    else //stick missed the block
                    {
                        // On a miss the hero walks to the tip and then falls; isHeroDies makes
                        // MovingHero branch into HeroDying.
                        posToMoveHero = new Vector2(stick.transform.position.x + stick.transform.localScale.x,
                            hero.transform.position.y);

                        isHeroDies = true;
                    }
                    hero.GetComponent<Animator>().SetBool("isWalking", true);
                    heroAudioSource.Play();

                    // This position is captured before the walk, so ResurrectHero puts the hero
                    // back on the block he set off from.
                    lastHeroPosition = hero.transform.position;

                    currentStage = Stage.MovingHero;
                }
                break;
            case Stage.MovingHero:
                float timeSinceStarteddMovingHero = Time.time - timeStartedLerping; //calculating time passed since started
                float percentageMovedHero = timeSinceStarteddMovingHero / timeToMove; //calculating percentage - 0 to 1 (0% - 100%)

                hero.transform.position = Vector2.Lerp(posToMoveHeroOld, posToMoveHero, percentageMovedHero);
                if (percentageMovedHero >= 1) //100%
                {
                    hero.GetComponent<Animator>().SetBool("isWalking", false);
                    heroAudioSource.Stop();

                    if (isHeroDies)
                    {
                        timeStartedLerping = Time.time; //start timer
                        rotationFrom = stick.transform.rotation;
                        rotationTo = stick.transform.rotation;
                        rotationTo.eulerAngles -= new Vector3(0, 0, 90);
                        hero.GetComponent<Animator>().SetBool("isFalling", true);
                        currentStage = Stage.HeroDying;
                    }
                    else
                    {
                        if (showCoin)
                        {
                            SpawnCoin();
                            showCoin = false;                           
                        }
                        // Score is raised before CompleteStage, whose MovingBoth then scrolls the
                        // reached block back to blockFrom's place.
                        audioSource.PlayOneShot(completeStage,0.3f);
                        Statistic.statistic.Score ++;
                       CompleteStage(); 
                        if(BridgeCompleted != null)
                            BridgeCompleted();
                    }

                }
                break;
            case Stage.HeroDying:
                float timeSinceStarteddDying = Time.time - timeStartedLerping; //calculating time passed since started
                float percentageDied = timeSinceStarteddDying / timeToMoveNext; //calculating percentage - 0 to 1 (0% - 100%)

                stick.transform.rotation = Quaternion.Lerp(rotationFrom, rotationTo, percentageDied);
                if (percentageDied >= 1 && !isHeroDies)
                {
                    currentStage = Stage.Ended;
                }
                break;
        }
    }
    #endregion

    #region usefulFunctions
    /// <summary>
    /// Clears buoyancy, makes the body kinematic, moves it to the start position and hides it;
    /// callers reactivate the hero.
    /// </summary>
    void SetHeroDefault()
    {
        Rigidbody2D rb2d = hero.GetComponent<Rigidbody2D>();
        buoyancy2D.Remove(hero);
        rb2d.isKinematic = true;
        rb2d.transform.position = heroStartPos;
        hero.transform.rotation = Quaternion.identity;
        hero.SetActive(false);
    }

    void GrowStick()
    {
        if (isStickGrows)
        {
            stick.transform.localScale += new Vector3(growStickAt, 0, 0);
            // The stick caps at the width left after the start block plus 1, then shrinks to under
            // 1 and grows again, oscillating until the second tap.
            if (stick.transform.localScale.x > width - blockFrom.GetTopSprite().rect.width + 1)
            {
                isStickGrows = false;
            }
        }
        else
        {
            stick.transform.localScale -= new Vector3(growStickAt, 0, 0);
            if (stick.transform.localScale.x < 1)
            {
                isStickGrows = true;
            }
        }
    }

    void CancelGrowingStick()
    {
        //stop stick growing
        CancelInvoke("GrowStick");
        //we have to rotate stick 90 degrees on top
        timeStartedLerping = Time.time; //start timer
        rotationFrom = stick.transform.rotation;
        rotationTo = stick.transform.rotation;
        rotationTo.eulerAngles -= new Vector3(0, 0, 90);

        currentStage = Stage.RotatingStick;
    }

    void CompleteStage()
    {
        posToMoveBlockTo = blockFrom.transform.position; //pos of current block
        posToMoveBlockToOld = blockTo.transform.position;

        // blockFrom moves left by the gap between the two blocks, so the whole scene shifts by the
        // same distance.
        posToMoveBlockFrom = (Vector2)blockFrom.transform.position -
                             new Vector2(blockTo.transform.position.x - blockFrom.transform.position.x, 0);
        posToMoveBlockFromOld = blockFrom.transform.position;

        posToMoveDecor = new Vector2(decor.transform.position.x - decorMoveAt, decor.transform.position.y);
        posToMoveDecorOld = decor.transform.position;

        posToMoveStick = (Vector2)stick.transform.position -
                         new Vector2(
                             blockTo.transform.position.x - stick.transform.position.x + blockFrom.GetTopSprite().rect.width,
                             0);
        posToMoveStickOld = stick.transform.position;

        posToMoveHero = new Vector2(blockFrom.transform.position.x + blockTo.GetTopSprite().rect.width / 2, hero.transform.position.y); //center of first top block;

        posToMoveHeroOld = hero.transform.position;

        if (oldStick != null)
        {
            posToMoveOldStick = (Vector2)oldStick.transform.position -
                             new Vector2(
                                 blockFrom.transform.position.x - oldStick.transform.position.x + blockFrom.GetTopSprite().rect.width,
                                 0);
            posToMoveOldStickOld = oldStick.transform.position;
        }

        //we must remember the time we started the lerping
        timeStartedLerping = Time.time;
        //and we change current stage to moving
        currentStage = Stage.MovingBoth; //we have to move decor, blocks and stick
    }

    void ResetBlockType()
    {
        currentBlockTypeIndex = 0;
        // blockTypesRange entries hold x..y as a 1-based sprite index range and z as how many
        // blocks use that range before moving to the next entry.
        currentBlockTypeLeft = (int)blockTypesRange[0].z;
    }

    SpritePack GetRandomSprite()
    {
        if (currentBlockTypeLeft == 0)
        {
            currentBlockTypeIndex++;
            // After the last entry the sequence wraps to the first.
            if (currentBlockTypeIndex == blockTypesRange.Count)
                ResetBlockType();
            else
                currentBlockTypeLeft = (int)blockTypesRange[currentBlockTypeIndex].z;
        }
        currentBlockTypeLeft --;
        // Random.Range with ints excludes its upper bound, so with 1-based x and y the sprites
        // picked run from x-1 through y-2.
        return sprites[Random.Range((int)blockTypesRange[currentBlockTypeIndex].x - 1, (int)blockTypesRange[currentBlockTypeIndex].y - 1)];
    }

    int GetRandomRangeFromStartPoint(Sprite fromSprite, Sprite sprite)
    {
        // Chooses the next block's left x so there is a gap of at least minRange after the start
        // block and the block stays inside width; e.g. startPoint 0, width 40, widths 6 and 4,
        // minRange 8 gives 14 to 35.
        return Random.Range((int)startPoint, (int)(startPoint + width - (sprite.rect.width + minRange) - (int)fromSprite.rect.width)) + (int)fromSprite.rect.width + minRange;
    }

    private void LoadSprites() //load all needed sprites to list
    {
        Sprite[] parts = Resources.LoadAll<Sprite>(string.Format("Sprites/{0}", atlasName)); //load all images from sprite atlas
        // Sprites pair up as top then bottom in load order, so a name match consumes two entries;
        // the loop stops one early so parts[i + 1] stays in range.
        for (int i = 0; i < parts.Length - 1; i++) //-1 beacause block have to sprites (head sprite + down sprite)
        {
            if (parts[i].name.StartsWith(blocksName)) //check if sprite starts with general prefix
            {
                SpritePack sp = new SpritePack();
                sp.SpriteTop = parts[i];
                sp.SpriteBot = parts[i + 1];
                //add sprites to list
                sprites.Add(sp);
                i++;
            }
        }
    }



    void LoadInnerSticksToQueue() //load all sticks to queue
    {
        foreach (Stick stick in GetComponentsInChildren<Stick>())
        {
            stick.gameObject.SetActive(false);
            sticksQueue.Enqueue(stick);
        }
    }

    void LoadInnerBlockToQueue() //load all blocks to queue
    {
        // Pools are filled from child objects only, so the scene must contain enough Block and
        // Stick children for every Dequeue.
        foreach (Block block in GetComponentsInChildren<Block>())
        {
            block.gameObject.SetActive(false);
            blocksQueue.Enqueue(block);
        }
    }
    void SpawnCoin()
    {
        coinModel.SetActive(true);
        // The single coin object is reparented to the hero so the rise animation follows him.
        coinModel.transform.parent = hero.transform;
        coinModel.GetComponent<Animator>().Play("Coin_Up");
    }
    #endregion
}
