/*
 * Builds in code the templates that the two scenes use. Register first registers the scene
 * builders with EngineHost, then creates the prefabs under EngineHost.PrefabRoot. Most prefabs are
 * kept in static fields, which Scenes.Game later hands to its managers and popups. Only the
 * loading overlay and the per-character Player objects are registered with EngineHost by name. The
 * character controller is built before the table loop because every Player shares it. The helpers
 * create named objects, texts, buttons and sprites, and set private serialized fields by
 * reflection; each new child is appended, so call order sets hierarchy order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// What the project's prefab and animator controller assets would hold, built in code,
// with the small helpers that the scene code shares.
static partial class Scenes
{
    /// <summary>
    /// Prefab templates filled by Register and read by Scenes.Game; they stay null until Register
    /// has run.
    /// </summary>
    static Brick sBrick;
    static PhysicsItem sItem;
    static ParticleSystem sBreak, sBreakGold, sCoin;
    static GameObject sCoinIncrease;
    static GameObject[] sBgEffects;
    static UICharacterIcon sIcon;
    /// <summary>
    /// Shared by every Player that MakePlayer builds.
    /// </summary>
    static RuntimeAnimatorController sCharacter;

    public static void Register()
    {
        EngineHost.RegisterScene(0, Logo);
        EngineHost.RegisterScene(1, Game);
        var root = EngineHost.PrefabRoot;
        sCharacter = CharacterController();

        sBrick = Obj("Brick", root).AddComponent<Brick>();
        var breakable = Obj("Breakable", sBrick.transform);
        sBrick.BreakableObject = breakable;
        sBrick.NormalBrickObject = Obj("Normal", breakable.transform);
        // Gold starts inactive while Normal stays active, so a fresh brick shows the Normal child.
        sBrick.GoldBrickObject = Obj("Gold", breakable.transform, false);
        // The Image sits on Breakable itself and is stored in the private mBrickIcon field through
        // SetPrivate.
        SetPrivate(sBrick, "mBrickIcon", breakable.AddComponent<Image>());
        var kinds = new[] { "Iron", "Virus", "Magma", "Electric" };
        // One inactive child per kind, in the same order as the BrickType members IRON, VIRUS,
        // MAGMA, ELECTRIC.
        sBrick.NotBreakableObjects = Array.ConvertAll(kinds, k => Obj(k, sBrick.transform, false));

        var item = Obj("Item", root);
        var itemIcon = item.AddComponent<Image>();
        item.AddComponent<Rigidbody2D>();
        // Rigidbody2D is added first because PhysicsItem's Awake fetches it with GetComponent.
        sItem = item.AddComponent<PhysicsItem>();
        SetPrivate(sItem, "mItemIcon", itemIcon);

        sBreak = Obj("BreakParticle", root).AddComponent<ParticleSystem>();
        sBreakGold = Obj("BreakGoldParticle", root).AddComponent<ParticleSystem>();
        sCoin = Obj("CoinParticle", root).AddComponent<ParticleSystem>();
        sCoinIncrease = Text("CoinIncrease", root, "+1").gameObject;
        sBgEffects = new[] { Obj("BgEffect01", root), Obj("BgEffect02", root), Obj("BgEffect03", root) };

        // This template is looked up by its name rather than kept in a field.
        EngineHost.RegisterPrefab("LoadingLemon", Obj("LoadingLemon", root).AddComponent<UILoadingLemon>().gameObject);

        sIcon = Obj("CharacterIcon", root).AddComponent<UICharacterIcon>();
        sIcon.gameObject.AddComponent<Button>();
        sIcon.IconImage = Obj("Icon", sIcon.transform).AddComponent<Image>();
        sIcon.LockObj = Obj("Locked", sIcon.transform, false);
        sIcon.NewObj = Obj("New", sIcon.transform, false);

        // A left and a right Player for every prefab name in the character table.
        var lines = Resources.Load<TextAsset>("Table/character").text.Split('\n');
        // Row 0 is never read. Trim drops a trailing carriage return, and rows with fewer than
        // seven columns, such as a final empty line, are skipped.
        for (int i = 1; i < lines.Length; i++)
        {
            var c = lines[i].Trim().Split(',');
            if (c.Length < 7) continue;
            foreach (var name in new[] { c[2], c[3] })
                EngineHost.RegisterPrefab("Characters/" + name, MakePlayer(name, root, c[6] + name.Substring(name.Length - 2).ToLowerInvariant()).gameObject);
        }
    }

    // Player with its Animator (the character controller) and image; sprites named after the art.
    static Player MakePlayer(string name, Transform parent, string art)
    {
        var go = Obj(name, parent);
        go.AddComponent<Animator>().runtimeAnimatorController = sCharacter;
        var p = go.AddComponent<Player>();
        p.CharacterImage = Obj("CharacterImage", go.transform).AddComponent<Image>();
        // With null art, as for the buy popup's two previews, the sprite fields keep their
        // defaults.
        if (art == null) return p;
        // Each sprite is the art prefix plus a fixed suffix, loaded from Resources/Sprites; a
        // missing file leaves that field null.
        p.IdleSprites = new[] { Sprite(art + "_idle1"), Sprite(art + "_idle2") };
        p.JumpSprite = Sprite(art + "_jump");
        p.GameOverSprite = Sprite(art + "_gameover");
        p.VirusGameOverSprite = Sprite(art + "_virus");
        p.MagmaGameOverSprite = Sprite(art + "_magma");
        p.ElectricGameOverSprite = Sprite(art + "_electric");
        p.StandingGameOverSprite = Sprite(art + "_standing");
        return p;
    }

    static RuntimeAnimatorController CharacterController()
    {
        var c = new RuntimeAnimatorController();
        c.name = "Character";
        // Idle lasts 0.6 s and fires SetIdleAnimation twice: with argument 1 at 0 s and with
        // argument 2 at 0.3 s.
        var idle = c.AddState(0, "Idle", 0.6f, true).Event(0f, "SetIdleAnimation", 1).Event(0.3f, "SetIdleAnimation", 2);
        var jump = c.AddState(0, "Jump", 0.2f).Event(0f, "SetJumpAnimation");
        var over = c.AddState(0, "GameOver", 1f).Event(0f, "SetGameOverAnimation");
        var stand = c.AddState(0, "StandingGameOver", 1f).Event(0f, "SetStandingGameOverAnimation");
        // Idle and Jump both accept the three triggers, so a Jump trigger during Jump re-enters
        // Jump. The two game-over states get no outgoing transition.
        foreach (var s in new[] { idle, jump })
            s.OnTrigger("GameOver", over).OnTrigger("StandingGameOver", stand).OnTrigger("Jump", jump);
        // When its 0.2 s ends, Jump goes back to Idle.
        jump.OnEnd(idle);
        return c;
    }

    // Game state: layer 0 the screens, layer 1 the gacha draw.
    static RuntimeAnimatorController GameStateController(GameObject menu, GameObject hud, GameObject shop)
    {
        var c = new RuntimeAnimatorController();
        c.name = "GameState";
        // MainMenu shows the menu and hides the HUD and shop; each Show target is a panel built in
        // Scenes.Game.
        var main = c.AddState(0, "MainMenu", 1f, true).Show(menu).Show(hud, false).Show(shop, false);
        var shopState = c.AddState(0, "Shop", 1f, true).Show(shop).Show(menu, false);
        // GameStart hides the menu and shop and shows the HUD. It fires OnStartPrepareGame at 0 s
        // and OnPrepareGame at 0.1 s, then moves to GamePlay when its 1 s ends.
        var intro = c.AddState(0, "GameStart", 1f).Show(menu, false).Show(shop, false).Show(hud)
            .Event(0f, "OnStartPrepareGame").Event(0.1f, "OnPrepareGame");
        var play = c.AddState(0, "GamePlay", 1f, true).Behaviour(new GamePlayState()).Show(hud);
        // GameOver fires ShakeGameLayer with 0.3 at 0 s, TakeScreenShot at 0.5 s and OnGameOver at
        // 1 s. It has no OnEnd, so it waits for a StartGame or EndGame trigger.
        var over = c.AddState(0, "GameOver", 1.5f)
            .Event(0f, "ShakeGameLayer", 0.3f).Event(0.5f, "TakeScreenShot").Event(1f, "OnGameOver");
        // The Shop bool switches between MainMenu and Shop in both directions; StartGame leaves
        // either one for GameStart.
        main.OnTrigger("StartGame", intro).OnBool("Shop", true, shopState);
        shopState.OnBool("Shop", false, main).OnTrigger("StartGame", intro);
        intro.OnEnd(play);
        play.OnTrigger("GameOver", over).OnTrigger("EndGame", main);
        over.OnTrigger("StartGame", intro).OnTrigger("EndGame", main);
        // Layer 1 has its own states: a Gacha trigger moves Idle to the 2 s draw, which fires
        // GahcaResult at 1.8 s and then returns to Idle.
        var idle = c.AddState(1, "Idle", 1f, true);
        var gacha = c.AddState(1, "Gacha_MainMenu", 2f).Event(1.8f, "GahcaResult");
        idle.OnTrigger("Gacha", gacha);
        gacha.OnEnd(idle);
        return c;
    }

    // ---- helpers ----
    static GameObject Obj(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        // A null parent, as Root passes, leaves the object at the scene's top level.
        if (parent != null) go.transform.SetParent(parent);
        if (!active) go.SetActive(false);
        return go;
    }

    static GameObject Root(string name)
    {
        // The cast selects the Transform overload; a bare null would match both Obj overloads and
        // not compile.
        return Obj(name, (Transform)null);
    }

    static GameObject Obj(string name, GameObject parent, bool active = true)
    {
        return Obj(name, parent.transform, active);
    }

    static TextMeshProUGUI Text(string name, Transform parent, string text, int textId = 0, bool active = true)
    {
        var t = Obj(name, parent, active).AddComponent<TextMeshProUGUI>();
        t.text = text;
        // A textId of 0 or less adds no UILocalizeText.
        if (textId > 0) t.gameObject.AddComponent<UILocalizeText>().TextIndex = textId;
        return t;
    }

    static Button Btn(string name, GameObject parent, Action onClick, int textId = 0)
    {
        // With a textId, the Button shares its object with an empty localized text; without one,
        // it gets a bare object.
        var b = (textId > 0 ? Text(name, parent.transform, "", textId).gameObject : Obj(name, parent)).AddComponent<Button>();
        // A null onClick leaves the button without a listener, as the language buttons use.
        if (onClick != null) b.onClick.AddListener(() => onClick());
        return b;
    }

    static RectTransform Rect(GameObject go)
    {
        // Null when the object's transform is not a RectTransform.
        return go.transform as RectTransform;
    }

    static Sprite Sprite(string name)
    {
        return Resources.Load<Sprite>("Sprites/" + name);
    }

    // As Unity's serializer sets a private [SerializeField] field.
    static void SetPrivate(object target, string field, object value)
    {
        // GetField returns null for a missing name, and the SetValue call then throws
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }
}
