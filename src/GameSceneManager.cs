/*
 * Runs each round of a two-column brick game: Awake fills pools of bricks, items and effects and
 * spawns the character pair, PrepareGame stacks seven rows, and StartGame launches CR_PlayGame,
 * which drains a timer gauge. Every tap goes through BreakBrick. A breakable bottom brick scores,
 * recycles its row, adds a new row on top and refills the timer. Any other brick ends the run
 * through GameOver. Update slides the stack down toward the start height each frame. EndGame
 * returns everything to the pools, and the animator's current state decides what Escape does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class GameSceneManager : MonoBehaviour
{
    /// <summary>
    /// Vertical gap between rows in local units: MakeBrick places each new row this far above the
    /// last one.
    /// </summary>
    private const int BRICK_SIZE = 132;
    /// <summary>
    /// Added to effect positions along z so effects are offset from the brick they spawn on.
    /// </summary>
    private const float EFFECT_Z_POS = -0.05f;

    /// <summary>
    /// Assigned in Awake, so the most recently awakened manager is the one exposed.
    /// </summary>
    public static GameSceneManager Instance { get; private set; }

    /// <summary>
    /// Reset in Awake, PrepareGame and EndGame and raised by one per breakable brick. It also
    /// drives the timer drain rate through BlockSpeedByScore.
    /// </summary>
    public SecureInt Score { get; private set; }

    private GameParams mGameParams = null;

    public Animator GameStateAnimator;
    public BackgroundManager BackgroundManager;
    public GameObject CoinRewardPopup;

    public Brick BrickPrefab;
    public PhysicsItem ItemPrefab;
    public ParticleSystem BreakParticlePrefab;
    public ParticleSystem BreakGoldParticlePrefab;
    public ParticleSystem CoinParticlePrefab;
    public GameObject CoinIncreaseEffectPrefab;
    public GameObject UIMissionObject;

    public Player LeftPlayer;
    public Player RightPlayer;

    public GameObject LeftCaution;
    public GameObject RightCaution;

    public GameObject LeftButtonHelper;
    public GameObject RightButtonHelper;

    public GameObject BestScoreAlarmObj;
    public TextMeshProUGUI BestScoreText;

    /// <summary>
    /// Brick the best-score marker follows in Update; only read while BestScoreAlarmObj is active.
    /// </summary>
    private Brick mBestScoreBrick;

    public RectTransform GameLayer;

    public Transform CharacterRoot;
    public Transform BrickLayer;
    public Transform PhysicsLayer;
    public Transform UIEffectRoot;

    [NonSerialized]
    public Sprite BrickIconSprite;

    /// <summary>
    /// Parent of every pooled brick. It sits under MaskTransform while rows are prepared and under
    /// BrickLayer during play.
    /// </summary>
    private Transform mBrickRoot;
    /// <summary>
    /// Active bricks, two per row, lowest row first and left before right. BreakBrick therefore
    /// always works on indices 0 and 1.
    /// </summary>
    private List<Brick> mBrickList = new List<Brick>();

    /// <summary>
    /// Effect pools are used round-robin: an entry is dequeued, activated and re-enqueued at once.
    /// With 30 entries, the 31st break reuses the first particle.
    /// </summary>
    private Queue<ParticleSystem> mBrickParticlePool = new Queue<ParticleSystem>();
    private Queue<ParticleSystem> mGoldBrickParticlePool = new Queue<ParticleSystem>();
    private Queue<ParticleSystem> mCoinParticlePool = new Queue<ParticleSystem>();
    private Queue<GameObject> mCoinIncreasePool = new Queue<GameObject>();

    /// <summary>
    /// Holds 60 bricks from Awake; each MakeBrick call takes two.
    /// </summary>
    private Queue<Brick> mBrickPool = new Queue<Brick>();
    private Queue<PhysicsItem> mItemPool = new Queue<PhysicsItem>();
    /// <summary>
    /// Items currently shown. When this reaches 20, BreakBrick returns all of them to mItemPool at
    /// once.
    /// </summary>
    private List<PhysicsItem> mActiveItemList = new List<PhysicsItem>();

    private SecureInt gameCount = 0; // 플레이횟수
    /// <summary>
    /// Finished runs scoring 50 or more, counted in OnGameOver and checked by IsShowRatePopup.
    /// </summary>
    private SecureInt mPlayCountOver50Score = 0;

    /// <summary>
    /// The slider shows curValue / maxValue, so the starting 50 / 100 matches the slider value of
    /// 0.5 set in PrepareGame.
    /// </summary>
    private SecureFloat maxValue = 100.0f;
    private SecureFloat curValue = 50.0f;

    public Slider TimerSlider;
    public TextMeshProUGUI ScoreText;
    public UIGameOver GameOverObject;

    /// <summary>
    /// Coins gained in the current run, passed to GameOverObject for display.
    /// </summary>
    private SecureInt mCurrentGainCoin = 0;

    /// <summary>
    /// True from StartGame until GameOver or EndGame. Outside that window BreakBrick only makes a
    /// character jump.
    /// </summary>
    private bool isPlayGame;
    /// <summary>
    /// Stays false for the 0.35 s delay at the start of CR_PlayGame, so taps during that delay are
    /// ignored.
    /// </summary>
    private bool enableJump;
    /// <summary>
    /// True between GameOver and OnGameOver; BreakBrick ignores taps in between.
    /// </summary>
    private bool isPlayingGameOver;
    private bool isShop;

    private Image mTimerFillImage;
    private Sprite mTimerNormalSprite;
    private Sprite mTimerUpdateSprite;
    /// <summary>
    /// Set by the first accepted tap in play; the gauge does not drain before that.
    /// </summary>
    private bool timerStart;

    private float testTimer;

    #region UI obj
    public GameObject PauseObject;
    public GameObject LanguageSelectObject;
    public GameObject QuitPopupObject;
    public GameObject BuyPopupObject;
    public GameObject NewRecordPopupObject;
    public GameObject GachaPopupObject;
    public GameObject RatePopupObject;
    #endregion
    #region Animator State
    /// <summary>
    /// Compared with shortNameHash from the animator: layer 0 holds the main screens and layer 1
    /// the gacha states.
    /// </summary>
    private readonly int GamePlayState = Animator.StringToHash("GamePlay");
    private readonly int GameOverState = Animator.StringToHash("GameOver");
    private readonly int MainMenuState = Animator.StringToHash("MainMenu");
    private readonly int ShopState = Animator.StringToHash("Shop");
    private readonly int GachaMainMenuState = Animator.StringToHash("Gacha_MainMenu");
    private readonly int GachaGameOverState = Animator.StringToHash("Gacha_GameOver");
    #endregion

    /// <summary>
    /// Awake must set Instance and mGameParams before ChangePlayer, which reads
    /// mGameParams.PLAYER_POS_X and CharacterTable.Instance.
    /// </summary>
    private void Awake()
    {
        // The fill image swaps between these two sprites to flash the gauge whenever the timer is
        // refilled.
        mTimerFillImage = TimerSlider.fillRect.GetComponent<Image>();
        mTimerNormalSprite = AtlasManager.GetSprite("Game", "ingame_gauge_full");
        mTimerUpdateSprite = AtlasManager.GetSprite("Game", "ingame_gauge_emergency");

        gameCount = 0;
        mPlayCountOver50Score = 0;
        Score = 0;
        mCurrentGainCoin = 0;

        AdManager.CreateInstance();

        Instance = this;

        mGameParams = GetComponent<GameParams>();

        TextTable.CreateInstance();
        CharacterTable.CreateInstance();

        ChangePlayer(DataManager.Instance.LastPlayCharacter);

        var particleRoot = new GameObject("ParticleRoot").transform;

        // Pool sizes: 30 normal break effects, 15 gold break effects, and 10 each of coin
        // particles and coin pop-ups.
        for (var i = 0; i < 30; ++i)
        {
            var particle = Instantiate(BreakParticlePrefab);
            particle.gameObject.SetActive(false);
            particle.transform.parent = particleRoot;
            mBrickParticlePool.Enqueue(particle);
        }

        for (var i = 0; i < 15; ++i)
        {
            var particle = Instantiate(BreakGoldParticlePrefab);
            particle.gameObject.SetActive(false);
            particle.transform.parent = particleRoot;
            mGoldBrickParticlePool.Enqueue(particle);
        }

        for (var i = 0; i < 10; ++i)
        {
            var coinParticle = Instantiate(CoinParticlePrefab);
            coinParticle.gameObject.SetActive(false);
            coinParticle.transform.parent = particleRoot;
            mCoinParticlePool.Enqueue(coinParticle);

            // Coin pop-ups are parented under UIEffectRoot, unlike the particles, which go under a
            // plain scene object.
            var coinIncreaseObj = Instantiate(CoinIncreaseEffectPrefab);
            coinIncreaseObj.gameObject.SetActive(false);
            coinIncreaseObj.transform.parent = UIEffectRoot;
            coinIncreaseObj.transform.localScale = Vector3.one;
            mCoinIncreasePool.Enqueue(coinIncreaseObj);
        }

        // The root starts inactive, so pooled bricks stay hidden until PrepareGame turns it on.
        mBrickRoot = new GameObject("BrickRoot").transform;
        mBrickRoot.SetParent(BrickLayer);
        mBrickRoot.gameObject.SetActive(false);

        for (var i = 0; i < 60; ++i)
        {
            var brick = Instantiate(BrickPrefab);
            brick.gameObject.SetActive(false);
            brick.transform.SetParent(mBrickRoot);
            brick.transform.localScale = Vector3.one;
            mBrickPool.Enqueue(brick);
        }
        mBrickRoot.localScale = Vector3.one;

        // Items go under PhysicsLayer rather than the brick root, so they do not move or shake
        // with the brick stack.
        for (var i = 0; i < 60; ++i)
        {
            var item = Instantiate(ItemPrefab);
            item.gameObject.SetActive(false);
            item.transform.SetParent(PhysicsLayer);
            item.transform.localScale = Vector3.one;
            mItemPool.Enqueue(item);
        }
    }

    /// <summary>
    /// Destroys any existing pair, then loads the left and right prefabs from Resources under
    /// Characters/ and places them at minus and plus PLAYER_POS_X.
    /// </summary>
    public void ChangePlayer(int id)
    {
        if (LeftPlayer != null)
        {
            Destroy(LeftPlayer.gameObject);
        }

        if (RightPlayer != null)
        {
            Destroy(RightPlayer.gameObject);
        }

        var characterInfo = CharacterTable.Instance.GetCharacterInfo(id);
        var prefab = Resources.Load<Player>($"Characters/{characterInfo.LeftPrefabName}");

        LeftPlayer = Instantiate(prefab);
        LeftPlayer.transform.parent = CharacterRoot;
        LeftPlayer.transform.localPosition = new Vector3(-mGameParams.PLAYER_POS_X, 0.0f);
        LeftPlayer.transform.localScale = Vector3.one;

        prefab = Resources.Load<Player>($"Characters/{characterInfo.RightPrefabName}");
        RightPlayer = Instantiate(prefab);
        RightPlayer.transform.parent = CharacterRoot;
        RightPlayer.transform.localPosition = new Vector3(mGameParams.PLAYER_POS_X, 0.0f);
        RightPlayer.transform.localScale = Vector3.one;

        BrickIconSprite = AtlasManager.GetSprite("Game", characterInfo.IconSpriteName);

        bool has = DataManager.Instance.HasCharacter(id);

        // An unowned character whose preview type is BLACK shows as a black silhouette. Otherwise
        // every image is set back to white, which clears a silhouette left by an earlier preview.
        if (!has && characterInfo.PreviewType == PreviewType.BLACK)
        {
            foreach (var image in LeftPlayer.GetComponentsInChildren<UnityEngine.UI.Image>())
            {
                image.color = Color.black;
            }

            foreach (var image in RightPlayer.GetComponentsInChildren<UnityEngine.UI.Image>())
            {
                image.color = Color.black;
            }
        }
        else
        {
            foreach (var image in LeftPlayer.GetComponentsInChildren<UnityEngine.UI.Image>())
            {
                image.color = Color.white;
            }

            foreach (var image in RightPlayer.GetComponentsInChildren<UnityEngine.UI.Image>())
            {
                image.color = Color.white;
            }
        }
    }

    public void PrepareGame()
    {
        SoundManager.Instance.PlayBGM(SoundKind.BGM_GAMEPLAY);

        GameStateAnimator.SetBool("Shop", false);
        isShop = false;

        // Unloads unused assets and forces a collection before the run starts.
        Resources.UnloadUnusedAssets();
        GC.Collect();

        AdManager.GetInstance().HideBanner();

        BestScoreAlarmObj.SetActive(false);
        BestScoreText.text = DataManager.Instance.BestScore.ToString();

        mTimerFillImage.sprite = mTimerNormalSprite;

        // The slider, Score and coin count are reset here. CR_PlayGame resets the gauge values
        // again when play begins.
        TimerSlider.value = 0.5f;
        Score = 0;
        mCurrentGainCoin = 0;
        ScoreText.color = Color.white;

        UpdateScore();

        // Rows are built under MaskTransform while the game is being prepared. StartGame moves the
        // root back to BrickLayer and hides the mask.
        mBrickRoot.gameObject.SetActive(true);
        mGameParams.MaskTransform.gameObject.SetActive(true);
        mBrickRoot.SetParent(mGameParams.MaskTransform);

        // Every pooled brick and item refreshes its icon before any of them is dequeued, after
        // ChangePlayer may have replaced BrickIconSprite.
        foreach (var brick in mBrickPool)
        {
            brick.SetBrickIcon();
        }
        foreach (var item in mItemPool)
        {
            item.SetItemIcon();
        }

        // Seven rows use 14 of the 60 pooled bricks. BreakBrick keeps the count at seven rows by
        // adding one row for each row it removes.
        for (int idx = 0; idx < 7; idx++)
        {
            MakeBrick();
        }
    }

    public void StartGame() 
    {
        UIMissionObject.SetActive(true);
        mBrickRoot.SetParent(BrickLayer);
        mGameParams.MaskTransform.gameObject.SetActive(false);

        isPlayGame = true;
        StartCoroutine(CR_PlayGame());
    }

    /// <summary>
    /// Restores both characters, stops every coroutine, returns bricks and items to their pools,
    /// and fires StartGame when restarting or EndGame otherwise.
    /// </summary>
    public void EndGame(bool restart)
    {
        RightPlayer.transform.localScale = LeftPlayer.transform.localScale = Vector3.one;

        LeftPlayer.Rebind();
        RightPlayer.Rebind();

        isPlayGame = false;
        enableJump = false;
        Score = 0;

        // Stops CR_PlayGame, any GoAwayBrick animation and any running shake.
        StopAllCoroutines();

        for (var i = 0; i < mBrickList.Count; ++i)
        {
            var brick = mBrickList[i];
            brick.gameObject.SetActive(false);
            mBrickPool.Enqueue(brick);
        }
        mBrickList.Clear();

        mBrickRoot.gameObject.SetActive(false);
        // Clears any offset left on the root by the low-timer shake in LateUpdate or by an
        // interrupted shake coroutine.
        mBrickRoot.localPosition = Vector3.zero;

        GameOverObject.gameObject.SetActive(false);

        // Bricks already sent to the pool by GoAwayBrick can still be visible once their coroutine
        // is stopped, so this pass hides every pooled brick.
        foreach (var brick in mBrickPool)
        {
            brick.gameObject.SetActive(false);
        }

        foreach (var item in mActiveItemList)
        {
            item.gameObject.SetActive(false);
            mItemPool.Enqueue(item);
        }
        mActiveItemList.Clear();

        BackgroundManager.UpdateBG();

        if (restart)
        {
            GameStateAnimator.SetTrigger("StartGame");
        }
        else
        {
            GameStateAnimator.SetTrigger("EndGame");
        }
    }

    /// <summary>
    /// Waits 0.35 s, enables taps, then waits for the first tap before draining the gauge. Reaching
    /// zero ends the run.
    /// </summary>
    IEnumerator CR_PlayGame()
    {
        maxValue = 100.0f;
        curValue = 50;
        TimerSlider.value = 0.5f;
        yield return new WaitForSeconds(0.35f);

        timerStart = false;
        enableJump = true;

        while (timerStart == false)
        {
            yield return null;
        }

        float speed = 100.0f;
        while (curValue > 0.0f)
        {
            // The drain rate is 100 / BlockSpeedByScore(Score) units per second. If the curve
            // returns 4, a full 50-unit gauge empties in 2 seconds without taps.
            speed = 100.0f / mGameParams.BlockSpeedByScore.Evaluate(Score);
            curValue -= Time.deltaTime * speed;
            TimerSlider.value = curValue / maxValue;

            yield return null;

            // Checked after each frame so that once a tap has ended the run or EndGame has run,
            // the loop exits without calling GameOver a second time.
            if (isPlayGame == false)
            {
                yield break;
            }
        }

        // On timeout neither player chose a brick, so both get the standing game-over pose and
        // both cautions appear.
        LeftPlayer.StandingGameOver();
        RightPlayer.StandingGameOver();
        LeftCaution.SetActive(true);
        RightCaution.SetActive(true);
        GameOver();
    }

    void Update()
    {
        UpdateESC();

        // After BreakBrick removes the bottom row, the rest sit one BRICK_SIZE too high. This
        // moves them all down by BLOCK_MOVE_SPEED × deltaTime per frame until the first brick
        // reaches BRICK_START_POS_Y.
        var size = mBrickList.Count;
        if (size > 0)
        {
            var firstBrickZeroPos = mBrickList[0].cachedTransform.localPosition.y;
            var diff = firstBrickZeroPos - mGameParams.BRICK_START_POS_Y;

            if (diff > 0.0f)
            {
                // Clamped to diff so the stack never overshoots: with diff 3 and a frame step of
                // 10, the stack moves only 3.
                var moveY = Mathf.Min(Time.deltaTime * mGameParams.BLOCK_MOVE_SPEED, diff);
                for (int i = 0; i < size; ++i)
                {
                    var localPos = mBrickList[i].cachedTransform.localPosition;
                    localPos.y -= moveY;
                    mBrickList[i].cachedTransform.localPosition = localPos;
                }
            }

            if (BestScoreAlarmObj.activeSelf)
            {
                // Keeps the marker at the tracked brick's world height as the stack slides.
                BestScoreAlarmObj.transform.position = new Vector3(0, mBestScoreBrick.cachedTransform.position.y);
            }
        }
    }

    void LateUpdate()
    {
        // While the gauge is at or below 0.3, the brick root jumps to a random offset within 5
        // units every frame.
        if (isPlayGame && mBrickRoot != null && TimerSlider.value <= 0.3f)
        {
            mBrickRoot.localPosition = UnityEngine.Random.insideUnitCircle * 5.0f;
        }
    }

    private void ResetTimer()
    {
        // Refills by TimerRecoveryValue but caps at 100. For example, with a recovery of 10, a
        // gauge at 95 becomes 100, not 105.
        curValue = Mathf.Min(curValue + GameParams.TimerRecoveryValue, 100.0f);

        StartCoroutine(Co_UpdateTimerImage());
    }

    IEnumerator Co_UpdateTimerImage()
    {
        // Shows the other gauge sprite for 0.05 s to flash the refill.
        mTimerFillImage.sprite = mTimerUpdateSprite;
        yield return new WaitForSeconds(0.05f);
        mTimerFillImage.sprite = mTimerNormalSprite;
    }

    private void UpdateScore()
    {
        ScoreText.text = Score.ToString();
    }

    #region 블럭만들기
    /// <summary>
    /// Adds one row above the current top. The first row goes at y 650 and each later row 132
    /// higher, so seven rows reach 650 + 6 × 132 = 1442.
    /// </summary>
    private void MakeBrick()
    {
        var y = 650.0f;
        if (mBrickList.Count > 0)
        {
            y = mBrickList[mBrickList.Count - 1].transform.localPosition.y + BRICK_SIZE;
        }

        // randomValue is 0 or 1. SetBreakBrick gets true for exactly one brick of the row and
        // false for the brick whose idx equals randomValue.
        var randomValue = UnityEngine.Random.Range(0, 2);
        for (int idx = 0; idx < 2; idx++)
        {
            var newBrick = mBrickPool.Dequeue();
            newBrick.SetBreakBrick(randomValue != idx, mGameParams.CoinBrickProb);
            // idx 0 goes to x −66 and idx 1 to x 66. The list therefore holds left before right,
            // matching OnClickLeft (0) and OnClickRight (1).
            newBrick.transform.localPosition = new Vector3(idx % 2 == 0 ? -66 : 66, y);
            newBrick.transform.rotation = Quaternion.identity;
            newBrick.transform.SetAsLastSibling();

            var bestScore = (int)DataManager.Instance.BestScore;
            // Before idx 0 is added, mBrickList.Count / 2 is the number of rows below this one.
            // Score + rows + 1 is the score after breaking this row: with Score 10 and 14 bricks
            // listed, that is 18, so the marker goes on this row when the best score is 18.
            if (idx == 0 && bestScore > 0 && (Score + mBrickList.Count / 2 + 1) == bestScore)
            {
                SetBestScoreAlarm(newBrick);
            }

            newBrick.gameObject.SetActive(true);
            mBrickList.Add(newBrick);
        }

        // For the first few points, the helpers show which bottom brick is breakable; after score
        // 3 they are hidden.
        if (Score <= 3)
        {
            LeftButtonHelper.SetActive(mBrickList[0].IsBreakable());
            RightButtonHelper.SetActive(mBrickList[1].IsBreakable());
        }
        else
        {
            LeftButtonHelper.SetActive(false);
            RightButtonHelper.SetActive(false);
        }
    }

    private void SetBestScoreAlarm(Brick brick)
    {
        BestScoreAlarmObj.SetActive(true);
        // The marker is parked at y 1000 until Update moves it to the brick's height on the next
        // frame.
        BestScoreAlarmObj.transform.position = new Vector3(0, 1000);
        mBestScoreBrick = brick;
    }
    #endregion 블럭만들기

    /// <summary>
    /// Reached by timeout in CR_PlayGame or by tapping an unbreakable brick.
    /// </summary>
    private void GameOver()
    {
        isPlayGame = false;
        isPlayingGameOver = true;
        LeftButtonHelper.SetActive(false);
        RightButtonHelper.SetActive(false);
        UIMissionObject.SetActive(false);
        BestScoreAlarmObj.SetActive(false);

        GameOverObject.UpdateScore(Score, mCurrentGainCoin);
        GameStateAnimator.SetTrigger("GameOver");
        SoundManager.Instance.StopLoopSound(SoundKind.BGM_GAMEPLAY);
    }

    public void OnGameOver()
    {
        isPlayingGameOver = false;
        GameOverObject.gameObject.SetActive(true);
        AdManager.GetInstance().ShowBanner();

        // gameCount is pre-incremented, so the full-screen ad shows on the 5th, 10th, 15th run and
        // so on.
        if (++gameCount % 5 == 0)
        {
            AdManager.GetInstance().ShowFrontAd();
        }

        if (Score >= 50)
        {
            mPlayCountOver50Score++;
        }
    }

    /// <summary>
    /// Taps are ignored in the shop, during the game-over transition, and in the start delay of
    /// play. Outside play they only make a character jump.
    /// </summary>
    public void BreakBrick(int breakBrickIndex)
    {
        if (isShop)
        {
            return;
        }

        if (isPlayingGameOver)
        {
            return;
        }

        if (!enableJump && isPlayGame)
        {
            return;
        }

        if (breakBrickIndex == 0)
        {
            LeftPlayer.Jump();
        }
        else
        {
            RightPlayer.Jump();
        }

        // Jumps are counted whether or not a round is running.
        DataManager.Instance.IncreaseJumpCount();

        if (!isPlayGame)
        {
            SoundManager.Instance.PlaySound(SoundKind.CHARACTER_JUMP);
            GoogleGameAPI.Instance.UpdateJumpAchievement();
            return;
        }

        timerStart = true;

        // index ^ 1 picks the other brick of the bottom row: 0 maps to 1 and 1 maps to 0.
        var breakBrick = mBrickList[breakBrickIndex];
        var otherBreakBrick = mBrickList[(breakBrickIndex ^ 1)];
        if (BestScoreAlarmObj.activeSelf)
        {
            if (mBestScoreBrick == breakBrick || mBestScoreBrick == otherBreakBrick)
            {
                BestScoreAlarmObj.SetActive(false);
            }
        }

        if (breakBrick.IsBreakable())
        {
            // Compared before the increment: when the score equals the best, this break sets a new
            // record and turns the score text yellow. Score > 0 skips the sound when the best is
            // still 0.
            if (Score == DataManager.Instance.BestScore)
            {
                if (Score > 0)
                {
                    SoundManager.Instance.PlaySound(SoundKind.INGAME_NEW_RECORD);
                }
                ScoreText.color = new Color32(255, 244, 144, 255);
            }

            Score++;

            var isGoldBrick = breakBrick.IsGoldBrick();

            if (!isGoldBrick)
            {
                SoundManager.Instance.PlaySound(SoundKind.BREAK_BRICK_NORMAL);
            }

            var breakBrickParticlePool = isGoldBrick ? mGoldBrickParticlePool : mBrickParticlePool;
            ParticleSystem particle = breakBrickParticlePool.Dequeue();
            particle.transform.position = breakBrick.transform.position + new Vector3(0, 0, EFFECT_Z_POS);
            particle.gameObject.SetActive(true);
            breakBrickParticlePool.Enqueue(particle);

            if (isGoldBrick)
            {
                SoundManager.Instance.PlaySound(SoundKind.BREAK_BRICK_COIN);
                SoundManager.Instance.PlaySound(SoundKind.COIN_INCREASE, 0.1f);

                ParticleSystem coin = mCoinParticlePool.Dequeue();
                coin.transform.position = breakBrick.transform.position + new Vector3(0, -1, EFFECT_Z_POS);
                coin.gameObject.SetActive(true);
                mCoinParticlePool.Enqueue(coin);

                DataManager.Instance.IncreaseCoin(1);
                mCurrentGainCoin++;

                GameObject coinIncreaseObj = mCoinIncreasePool.Dequeue();
                var pos = breakBrick.transform.position;
                // The coin pop-up is pushed one unit further from the centre line, on the broken
                // brick's side.
                if (pos.x < 0)
                {
                    pos += Vector3.left;
                }
                else
                {
                    pos += Vector3.right;
                }

                coinIncreaseObj.transform.position = pos;
                coinIncreaseObj.transform.localScale = Vector3.one;
                coinIncreaseObj.gameObject.SetActive(true);
                mCoinIncreasePool.Enqueue(coinIncreaseObj);
            }

            // Every 20th point gives a bonus coin over the characters. A gold brick broken on
            // point 20 therefore yields two coins.
            if (Score % 20 == 0)
            {
                SoundManager.Instance.PlaySound(SoundKind.INGAME_UFO_COIN);
                SoundManager.Instance.PlaySound(SoundKind.COIN_INCREASE, 0.2f);

                DataManager.Instance.IncreaseCoin(1);
                mCurrentGainCoin++;

                GameObject coinIncreaseObj = mCoinIncreasePool.Dequeue();
                coinIncreaseObj.transform.position = CharacterRoot.position + (Vector3.up * 4);
                coinIncreaseObj.transform.localScale = Vector3.one * 2;
                coinIncreaseObj.gameObject.SetActive(true);
                mCoinIncreasePool.Enqueue(coinIncreaseObj);
            }

            PhysicsItem item = mItemPool.Dequeue();
            item.Appear(breakBrick.transform.position);
            mActiveItemList.Add(item);
            // Once 20 items are active, all of them disappear and go back to the pool together.
            if (mActiveItemList.Count >= 20)
            {
                for (int idx = mActiveItemList.Count - 1; idx >= 0; idx--)
                {
                    mActiveItemList[idx].Disappear();
                    mItemPool.Enqueue(mActiveItemList[idx]);
                    mActiveItemList.RemoveAt(idx);
                }
            }

            // The broken brick is pooled, its partner flies off, and the bottom row is removed.
            // MakeBrick then adds a new top row, and Update slides the stack down.
            breakBrick.gameObject.SetActive(false);
            mBrickPool.Enqueue(breakBrick);
            StartCoroutine(GoAwayBrick(otherBreakBrick, breakBrickIndex == 0));
            mBrickList.RemoveRange(0, 2);

            MakeBrick();
            ResetTimer();
            UpdateScore();
        }
        else
        {
            // IRON and any unlisted type share the iron sound.
            switch (breakBrick.GetBrickType())
            {
                case BrickType.VIRUS:
                    SoundManager.Instance.PlaySound(SoundKind.BREAK_BRICK_POISION);
                    break;
                case BrickType.ELECTRIC:
                    SoundManager.Instance.PlaySound(SoundKind.BREAK_BRICK_ELECTRIC);
                    break;
                case BrickType.MAGMA:
                    SoundManager.Instance.PlaySound(SoundKind.BREAK_BRICK_MAGMA);
                    break;
                case BrickType.IRON:
                default:
                    SoundManager.Instance.PlaySound(SoundKind.BREAK_BRICK_IRON);
                    break;
            }

            // The player on the tapped side gets the type-specific game over, and the other
            // stands.
            if (breakBrickIndex == 0)
            {
                LeftPlayer.GameOver(breakBrick.GetBrickType());
                RightPlayer.StandingGameOver();
                LeftCaution.SetActive(true);
            }
            else
            {
                LeftPlayer.StandingGameOver();
                RightPlayer.GameOver(breakBrick.GetBrickType());
                RightCaution.SetActive(true);
            }

            GameOver();
        }
    }

    public void OnClickLeft()
    {
        BreakBrick(0);
    }

    public void OnClickRight()
    {
        BreakBrick(1);
    }

    /// <summary>
    /// The brick is re-enqueued at once, before its animation ends. A right-side fly-off (when the
    /// left brick was broken) moves it 500 right and 80 up over 0.2 s, spinning 360° per second,
    /// and then hides it.
    /// </summary>
    IEnumerator GoAwayBrick(Brick brick, bool right)
    {
        mBrickPool.Enqueue(brick);
        var obj = brick.gameObject;

        float duration = 0.2f;
        float time = 0.0f;

        obj.transform.SetAsLastSibling();

        var vStart = obj.transform.localPosition;
        var vEnd = vStart + (new Vector3(right ? 500.0f : -500.0f, 80.0f));

        while (time < duration)
        {
            obj.transform.Rotate(Vector3.forward, 360.0f * Time.deltaTime);
            obj.transform.localPosition = Vector3.Lerp(vStart, vEnd, time / duration);
            time += Time.deltaTime;

            yield return null;
        }

        obj.SetActive(false);
    }

    public void ShowLeaderBoard()
    {
        GoogleGameAPI.Instance.ShowLeaderBoard();
    }

    public void ShowAchievement()
    {
        GoogleGameAPI.Instance.ShowAchievement();
    }

    public void ShakeBrickRoot(float duration)
    {
        StartCoroutine(CR_ShakeTransform(mBrickRoot, duration, 5.0f));
    }

    public void ShakeGameLayer(float duration)
    {
        StartCoroutine(CR_ShakeTransform(GameLayer, duration, 10.0f));
    }

    /// <summary>
    /// Jitters the target within range every frame for duration seconds, then puts it back at the
    /// local origin.
    /// </summary>
    private IEnumerator CR_ShakeTransform(Transform target, float duration, float range)
    {
        var time = duration;
        while (time > 0f)
        {
            time -= Time.deltaTime;
            target.localPosition = UnityEngine.Random.insideUnitCircle * range;

            yield return null;
        }
        target.localPosition = Vector3.zero;
    }

    #region Button Event
    public void OpenShop()
    {
        // isShop makes BreakBrick ignore taps until CloseShop or PrepareGame clears it.
        AdManager.GetInstance().HideBanner();
        GameStateAnimator.SetBool("Shop", true);
        isShop = true;
    }

    public void CloseShop()
    {
        AdManager.GetInstance().ShowBanner();
        GameStateAnimator.SetBool("Shop", false);
        isShop = false;
    }

    public void ShowVideoAds()
    {
        AdManager.GetInstance().ShowUnityAd(OnFinishUnityAd);
    }

    private void OnFinishUnityAd(ShowResult result)
    {
        // Only a fully watched ad shows the reward popup; skipped or failed results do nothing.
        if (result == ShowResult.Finished)
        {
            CoinRewardPopup.SetActive(true);
            SoundManager.Instance.PlaySound(SoundKind.AD_RESULT_COIN_SHOWER);
        }
    }

    public void OpenShopByGameOver()
    {
        // Clears the finished round first so the shop opens over an empty board.
        EndGame(false);
        OpenShop();
    }
    #endregion

    public bool IsShowRatePopup()
    {
        // True only while the count is exactly 10, so it is false again from the 11th qualifying
        // run onward.
        return mPlayCountOver50Score == 10;
    }

    // ESC / Android back button
    private void UpdateESC()
    {
        // While a gacha state plays on layer 1, Escape does nothing. Otherwise the layer 0 state
        // picks the action, and each press closes only the first open popup in the listed order.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            var currentGachaStateName = GameStateAnimator.GetCurrentAnimatorStateInfo(1).shortNameHash;
            if (currentGachaStateName == GachaMainMenuState || currentGachaStateName == GachaGameOverState)
            {
                return;
            }

            var currentStateName = GameStateAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash;

            if (currentStateName == ShopState)
            {
                if (BuyPopupObject.activeSelf)
                {
                    BuyPopupObject.SetActive(false);
                }
                else
                {
                    CloseShop();
                }
            }
            else if (currentStateName == GamePlayState)
            {
                PauseObject.SetActive(!PauseObject.activeSelf);
            }
            else if (currentStateName == GameOverState)
            {
                if (NewRecordPopupObject.activeSelf)
                {
                    NewRecordPopupObject.SetActive(false);
                }
                else if (GachaPopupObject.activeSelf)
                {
                    GachaPopupObject.SetActive(false);
                }
                else if (BuyPopupObject.activeSelf)
                {
                    BuyPopupObject.SetActive(false);
                }
                else if (RatePopupObject.activeSelf)
                {
                    RatePopupObject.SetActive(false);
                }
                else if (CoinRewardPopup.activeSelf)
                {
                    CoinRewardPopup.SetActive(false);
                }
                else if (GameOverObject.gameObject.activeSelf)
                {
                    // With no popup open on the game-over screen, Escape leaves to the menu, as
                    // EndGame(false) does.
                    EndGame(false);
                }
            }
            else if (currentStateName == MainMenuState)
            {
                if (GachaPopupObject.activeSelf)
                {
                    GachaPopupObject.SetActive(false);
                }
                else if (BuyPopupObject.activeSelf)
                {
                    BuyPopupObject.SetActive(false);
                }
                else if (LanguageSelectObject.activeSelf)
                {
                    LanguageSelectObject.SetActive(false);
                }
                else
                {
                    // With nothing else open, Escape toggles the quit popup.
                    QuitPopupObject.SetActive(!QuitPopupObject.activeSelf);
                }
            }
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // When the app is paused during play, the pause screen is opened.
            var currentStateName = GameStateAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash;
            if (currentStateName == GamePlayState)
            {
                PauseObject.SetActive(true);
            }
        }
    }
}
