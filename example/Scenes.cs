/*
 * Builds the two scenes as object hierarchies: Logo for scene 0 and Game for scene 1. Game reads
 * the prefab fields that Register fills, then wires one GameSceneManager to the panels, popups and
 * prefabs it creates. Many button listeners reach other objects through that manager when clicked.
 * The game-state animator controller is attached at the very end, and its states show and hide the
 * menu, HUD and shop. Host's click and show commands only see objects under the root named Canvas.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// What the project's two scene files would hold, built in code.
static partial class Scenes
{
    /// <summary>
    /// Display names indexed by Language value: 14 entries from EN to ES, matching Language.MAX,
    /// which bounds the loop that reads them.
    /// </summary>
    static readonly string[] LanguageNames = { "English", "한국어", "日本語", "简体中文", "繁體中文", "العربية",
        "Italiano", "Deutsch", "Français", "Türkçe", "Nederlands", "Português", "Русский", "Español" };

    // Scene 0: the logo scene.
    static void Logo()
    {
        // The logo scene holds only a sound manager, the LogoSceneManager and a Canvas with the
        // logo image.
        Root("SoundManager").AddComponent<SoundManager>();
        Root("LogoSceneManager").AddComponent<LogoSceneManager>();
        Obj("Logo", Root("Canvas")).AddComponent<RawImage>().texture = Resources.Load<Texture>("Logo/logo");
    }

    // Scene 1: the game scene.
    static void Game()
    {
        Root("SoundManager").AddComponent<SoundManager>(); // the second copy destroys itself
        var cam = Root("Main Camera");
        cam.AddComponent<Camera>();
        var es = Root("EventSystem");
        es.AddComponent<EventSystem>();
        es.AddComponent<AutoDragSensitivity>();

        var managerObj = Root("GameSceneManager");
        var gp = managerObj.AddComponent<GameParams>();
        // Keys at 0, 100 and 500 carry the values 2, 4 and 8. With the flat tangents these
        // Keyframe constructors give, the curve yields 3 at 50 and stays at 8 past 500.
        gp.BlockSpeedByScore = new AnimationCurve(new Keyframe(0, 2), new Keyframe(100, 4), new Keyframe(500, 8));
        gp.BLOCK_MOVE_SPEED = 300f;
        gp.PLAYER_POS_X = 66f;
        gp.BRICK_START_POS_Y = -113f;
        gp.CoinBrickProb = 10;
        // GameSceneManager shares this object with GameParams.
        var gsm = managerObj.AddComponent<GameSceneManager>();
        // The game-state animator and its event receiver sit on their own object: an animation event
        // reaches every component of the animator's object, so beside GameSceneManager its
        // OnGameOver and ShakeGameLayer would be called twice.
        var stateObj = Root("GameState");
        var animator = stateObj.AddComponent<Animator>();
        var events = stateObj.AddComponent<AnimationEventController>();
        gsm.GameStateAnimator = animator;
        // These prefab fields are null unless Register ran first, which Host.Start ensures before
        // loading any scene.
        gsm.BrickPrefab = sBrick;
        gsm.ItemPrefab = sItem;
        gsm.BreakParticlePrefab = sBreak;
        gsm.BreakGoldParticlePrefab = sBreakGold;
        gsm.CoinParticlePrefab = sCoin;
        gsm.CoinIncreaseEffectPrefab = sCoinIncrease;

        var canvas = Root("Canvas");
        var ct = canvas.transform;

        // Background
        var bgObj = Obj("Background", canvas);
        bgObj.AddComponent<RawImage>();
        var bg = bgObj.AddComponent<BackgroundManager>();
        bg.BackgroundEffects = sBgEffects;
        // The colour keys run from mid grey (white times 0.5) at 0 to yellow (1, 0.85, 0.2) at 1;
        // alpha stays 1 across.
        bg.GainCoinColorGradient = new Gradient();
        bg.GainCoinColorGradient.SetKeys(
            new[] { new GradientColorKey(Color.white * 0.5f, 0f), new GradientColorKey(new Color(1f, 0.85f, 0.2f), 1f) },
            new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
        bg.Duration = 0.5f;
        gsm.BackgroundManager = bg;

        // Game layer: characters, bricks, flying items, cautions, hints, best-score marker
        var layer = Obj("GameLayer", canvas);
        gsm.GameLayer = Rect(layer);
        gsm.BrickLayer = Obj("BrickLayer", layer).transform;
        var mask = Obj("Mask", layer, false);
        gp.MaskTransform = Rect(mask);
        // The beam is a child of Mask and follows it with an offset of 50 in y.
        var beam = Obj("MaskBeam", mask).AddComponent<UIFollowTarget>();
        beam.Target = mask.transform;
        beam.Offset = new Vector2(0f, 50f);
        gsm.CharacterRoot = Obj("CharacterRoot", layer).transform;
        gsm.PhysicsLayer = Obj("PhysicsLayer", layer).transform;
        gsm.LeftCaution = Caution("LeftCaution", layer);
        gsm.RightCaution = Caution("RightCaution", layer);
        gsm.LeftButtonHelper = Obj("LeftHint", layer, false);
        gsm.RightButtonHelper = Obj("RightHint", layer, false);
        gsm.BestScoreAlarmObj = Obj("BestScoreMarker", layer, false);
        gsm.BestScoreText = Text("BestScoreMarkerText", gsm.BestScoreAlarmObj.transform, "0");
        // The tap areas sit directly under Canvas and no state hides them, so "click TapLeft"
        // reaches OnClickLeft on any screen.
        Btn("TapLeft", canvas, gsm.OnClickLeft);
        Btn("TapRight", canvas, gsm.OnClickRight);
        gsm.UIEffectRoot = Obj("EffectRoot", canvas).transform;

        // Coin counter (always shown)
        var coinBar = Obj("CoinBar", canvas);
        var coinText = Text("CoinText", coinBar.transform, "0");
        // The tweener is added first so that it can be handed to UICoinText as CoinTweener.
        var tweener = coinText.gameObject.AddComponent<ITweener>();
        coinText.gameObject.AddComponent<UICoinText>().CoinTweener = tweener;

        // Play HUD
        var hud = Obj("HUD", canvas, false);
        gsm.ScoreText = Text("Score", hud.transform, "0");
        var slider = Obj("Timer", hud).AddComponent<Slider>();
        var fill = Obj("Fill", slider.gameObject);
        fill.AddComponent<Image>();
        slider.fillRect = Rect(fill);
        gsm.TimerSlider = slider;
        gsm.UIMissionObject = Obj("Mission", hud, false);
        // The lambda reads gsm.PauseObject at click time, so it finds the popup assigned further
        // down. The same holds for GachaPopupObject and LanguageSelectObject.
        var pauseButton = Btn("PauseButton", hud, () => gsm.PauseObject.SetActive(true));

        // Main menu
        var menu = Obj("MainMenu", canvas);
        var logo = Obj("TitleLogo", menu);
        logo.AddComponent<RawImage>().texture = Resources.Load<Texture>("LocalizeImage/logo_title");
        logo.AddComponent<UILocalizeImage>();
        menu.AddComponent<UIMainMenu>().BestScoreText = Text("MenuBest", menu.transform, "");
        // StartGame moves the game-state animator from MainMenu to GameStart.
        Btn("MenuStart", menu, () => gsm.GameStateAnimator.SetTrigger("StartGame"), 1);
        Btn("MenuShop", menu, gsm.OpenShop, 2);
        Btn("MenuGacha", menu, () => gsm.GachaPopupObject.SetActive(true), 12);
        Btn("MenuLanguage", menu, () => gsm.LanguageSelectObject.SetActive(true), 14);
        // SoundManager.Instance is looked up at click time, not while building.
        Btn("MenuSound", menu, () => SoundManager.Instance.ToggleSound());
        Btn("MenuVideo", menu, gsm.ShowVideoAds);
        Btn("MenuLeaderboard", menu, gsm.ShowLeaderBoard);
        Btn("MenuAchievement", menu, gsm.ShowAchievement);
        Btn("MenuShare", menu, events.ShareCurrentScreen, 18);
        Btn("MenuRate", menu, events.OnClickRate, 13);

        // Shop
        var shopObj = Obj("Shop", canvas, false);
        Text("ShopTitle", shopObj.transform, "", 2);
        var shop = shopObj.AddComponent<UIShop>();
        shop.IconPrefab = sIcon;
        shop.IconRoot = Obj("ShopIcons", shopObj).transform;
        Btn("ShopClose", shopObj, gsm.CloseShop);

        // Game-over panel
        var overObj = Obj("GameOver", canvas, false);
        Text("GameOverTitle", overObj.transform, "", 3);
        var over = overObj.AddComponent<UIGameOver>();
        over.ScoreText = Text("GameOverScore", overObj.transform, "0");
        over.CoinText = Text("GameOverCoin", overObj.transform, "0");
        over.BestScoreText = Text("GameOverBest", overObj.transform, "0");
        // Restart and Home both call EndGame, passing true and false respectively.
        Btn("GameOverRestart", overObj, () => gsm.EndGame(true), 4);
        Btn("GameOverHome", overObj, () => gsm.EndGame(false), 5);
        Btn("GameOverShop", overObj, gsm.OpenShopByGameOver, 2);
        Btn("GameOverGacha", overObj, () => gsm.GachaPopupObject.SetActive(true), 12);
        Btn("GameOverVideo", overObj, gsm.ShowVideoAds);
        Btn("GameOverShare", overObj, events.ShareGameOver, 18);
        Btn("GameOverLeaderboard", overObj, gsm.ShowLeaderBoard);
        gsm.GameOverObject = over;

        // Popups
        var reward = Obj("CoinRewardPopup", ct, false);
        Text("CoinRewardText", reward.transform, "+100");
        Btn("CoinRewardOK", reward, () => reward.SetActive(false), 16);
        gsm.CoinRewardPopup = reward;

        var rate = Obj("RatePopup", ct, false);
        Text("RateTitle", rate.transform, "", 13);
        // Yes runs OnClickRate before hiding the popup.
        Btn("RateYes", rate, () => { events.OnClickRate(); rate.SetActive(false); }, 8);
        Btn("RateNo", rate, () => rate.SetActive(false), 9);
        gsm.RatePopupObject = rate;

        var record = Obj("NewRecordPopup", ct, false);
        Text("NewRecordTitle", record.transform, "", 10);
        record.AddComponent<UINewRecrodPopup>().text = Text("NewRecordScore", record.transform, "0");
        Btn("NewRecordOK", record, () => record.SetActive(false), 16);
        gsm.NewRecordPopupObject = record;

        var gachaObj = Obj("GachaPopup", ct, false);
        Text("GachaTitle", gachaObj.transform, "", 12);
        var ball = Obj("GachaBall", gachaObj);
        ball.AddComponent<Rigidbody2D>();
        ball.AddComponent<GachaBall>();
        var gacha = gachaObj.AddComponent<UIGachaPopup>();
        // The popup drives the same animator as the game state, whose layer 1 holds the gacha
        // draw.
        gacha.SceneAnimator = animator;
        gacha.GachaConfirmButton = Btn("GachaConfirm", gachaObj, gacha.TryGacha, 12).gameObject;
        // Both cancel buttons only hide the popup.
        gacha.GachaCancelButton = Btn("GachaCancel", gachaObj, () => gachaObj.SetActive(false), 15).gameObject;
        gacha.CancelButton = Btn("GachaClose", gachaObj, () => gachaObj.SetActive(false), 15).gameObject;
        gsm.GachaPopupObject = gachaObj;

        var buyObj = Obj("BuyPopup", ct, false);
        var buy = buyObj.AddComponent<UIBuyPopup>();
        // Previews built with null art get an Animator with the character controller but no
        // sprites.
        buy.LeftCharacter = MakePlayer("BuyLeftCharacter", buyObj.transform, null);
        buy.RightCharacter = MakePlayer("BuyRightCharacter", buyObj.transform, null);
        buy.NameText = Text("BuyName", buyObj.transform, "");
        // Each of the four price kinds has its own container and text, and every container starts
        // inactive.
        buy.CoinPriceObject = Obj("CoinPrice", buyObj, false);
        buy.CoinPriceText = Text("CoinPriceText", buy.CoinPriceObject.transform, "");
        buy.BestScorePriceObject = Obj("BestScorePrice", buyObj, false);
        buy.BestScorePriceText = Text("BestScorePriceText", buy.BestScorePriceObject.transform, "");
        buy.TotalScorePriceObject = Obj("TotalScorePrice", buyObj, false);
        buy.TotalScorePriceText = Text("TotalScorePriceText", buy.TotalScorePriceObject.transform, "");
        buy.JustScorePriceObject = Obj("JustScorePrice", buyObj, false);
        buy.JustScorePriceText = Text("JustScorePriceText", buy.JustScorePriceObject.transform, "");
        buy.BuyConfirmButtonObject = Btn("BuyConfirm", buyObj, buy.OnBuyCharacter, 11).gameObject;
        buy.BuyCancelButtonObject = Btn("BuyCancel", buyObj, () => buyObj.SetActive(false), 15).gameObject;
        buy.OkButtonObject = Btn("BuyOK", buyObj, () => buyObj.SetActive(false), 16).gameObject;
        buy.PlayButtonObject = Btn("BuyPlay", buyObj, buy.OnClickPlayButton, 17).gameObject;
        buy.ShareButtonObject = Btn("BuyShare", buyObj, events.ShareCurrentScreen, 18).gameObject;
        buy.RibbonObject = Obj("Ribbon", buyObj, false);
        buy.ResultObject = Obj("Result", buyObj, false);
        // The shop reaches the buy popup through this field, and the events object through
        // events.BuyPopup below.
        shop.BuyPopup = buy;
        gsm.BuyPopupObject = buyObj;

        var langObj = Obj("LanguagePopup", ct, false);
        Text("LanguageTitle", langObj.transform, "", 14);
        langObj.AddComponent<UIEnableSound>().Kind = SoundKind.BUTTON_NORMAL;
        langObj.AddComponent<UILanguageSelector>().RootObj = langObj;
        // Makes one button per Language value below MAX, named from the enum member: Lang_EN
        // through Lang_ES.
        for (int i = 0; i < (int)Language.MAX; i++)
        {
            var l = (Language)i;
            // With a null onClick, no listener is added here.
            var b = Btn("Lang_" + l, langObj, null);
            // Btn without a textId adds no text, so the name text goes on the button's own object.
            b.gameObject.AddComponent<TextMeshProUGUI>().text = LanguageNames[i];
            var ui = b.gameObject.AddComponent<UILanguage>();
            ui.Language = l;
            ui.Button = b;
            // Selected starts hidden and Deselected starts shown.
            ui.SelectObj = Obj("Selected", b.gameObject, false);
            ui.DeselectObj = Obj("Deselected", b.gameObject);
        }
        Btn("LanguageClose", langObj, () => langObj.SetActive(false), 15);
        gsm.LanguageSelectObject = langObj;

        var pause = Obj("PausePopup", ct, false);
        pause.AddComponent<UIPause>();
        Text("PauseTitle", pause.transform, "", 6);
        Btn("PauseResume", pause, () => pause.SetActive(false), 17);
        gsm.PauseObject = pause;

        var quit = Obj("QuitPopup", ct, false);
        quit.AddComponent<UIEnableSound>().Kind = SoundKind.BUTTON_NORMAL;
        Text("QuitTitle", quit.transform, "", 7);
        var quitUi = quit.AddComponent<UIQuitPopup>();
        quitUi.CharacterImage = Obj("QuitCharacter", quit).AddComponent<Image>();
        // QuitYes calls UIQuitPopup.QuitApplication, while QuitNo only hides the popup.
        Btn("QuitYes", quit, quitUi.QuitApplication, 8);
        Btn("QuitNo", quit, () => quit.SetActive(false), 9);
        gsm.QuitPopupObject = quit;

        // Snapshot: the pause button and coin bar leave the picture, a share banner joins it.
        events.ScreenShotRemoveObjectList = new[] { pauseButton.gameObject, coinBar };
        // The banner is created inactive, with no localization index.
        events.ScreenShotTempbjectList = new[] { Text("ShareBanner", ct, "Share", 0, false).gameObject };
        events.BuyPopup = buy;
        events.GachaPopup = gachaObj;

        // Attached last because GameStateController needs the menu, HUD and shop objects built
        // above.
        animator.runtimeAnimatorController = GameStateController(menu, hud, shopObj);
    }

    // Red flash over a side that fades out over half a second.
    static GameObject Caution(string name, GameObject parent)
    {
        var go = Obj(name, parent, false);
        go.AddComponent<Image>().color = new Color(1f, 0f, 0f, 1f);
        go.AddComponent<UICaution>().curve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 0f));
        return go;
    }
}
