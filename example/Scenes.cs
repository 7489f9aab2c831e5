// The scenes, built in code as Unity would load them: serialized fields are set before Awake and
// buttons are wired as the scene wires them. The board is in screen pixels, 8 columns of 90.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// The ball rests at y 215, inside the bottom wall's band (40 to 240). Row 0 is at y 1055, and
    /// each turn moves pieces down 90 px.
    /// </summary>
    public const float BallY = 215, Row0Y = 1055, RowStep = 90;

    public static void Title()
    {
        // Each scene has its own root canvas. Host.Print lists every Text in it by object name.
        Transform canvas = Make("Canvas", 0, 0).transform;
        canvas.gameObject.AddComponent<global::Title>();
        Button(Make("Play", 360, 800, canvas), () => SceneLoader.LoadScene("Scenes/Play"));
        RateButton(Make("Rate", 200, 650, canvas));
        LeaderboardButton(Make("Leaderboard", 520, 650, canvas));

        // Ball i costs 200·i (0, 200, 400, 600) and sits at x 135 + 150·i (135, 285, 435, 585).
        Color[] colors = { Color.white, new Color(1, 0.3f, 0.3f), new Color(0.3f, 1, 0.3f), new Color(0.3f, 0.5f, 1) };
        for (int i = 0; i < colors.Length; ++i)
        {
            GameObject g = Make("Ball" + i, 135 + 150 * i, 450, canvas);
            g.AddComponent<AudioSource>();
            // Fields go in as name and value pairs. The lock label shows the price, and both
            // labels sit 40 px below and above the ball.
            BuyBallButton buy = Add<BuyBallButton>(g, "index", i, "color", colors[i], "price", 200 * i,
                "theLock", Label(Make("Lock", 0, -40, g.transform), (200 * i).ToString()).gameObject,
                "highlight", Label(Make("Highlight", 0, 40, g.transform), "SELECTED").gameObject,
                "ball", Add<Image>(Make("Image", 0, 0, g.transform), "color", colors[i]));
            Button(g, buy.OnClick);
        }

        GameObject video = Make("WatchVideo", 200, 300, canvas);
        Waiting videoWaiting = Waiting(video.transform);
        WatchVideo watch = Add<WatchVideo>(video, "valueReward", 50, "valueTxt", Label(Make("Reward", 0, -40, video.transform), "+50"), "waiting", videoWaiting);
        // The spinner is shown before Watch, so it is visible while the ad plays.
        Button(video, () =>
        {
            videoWaiting.gameObject.SetActive(true);
            watch.Watch();
        });

        GameObject buyBalls = Make("BuyBalls", 520, 300, canvas);
        Waiting buyWaiting = Waiting(buyBalls.transform);
        IAPGoldButton gold = Add<IAPGoldButton>(buyBalls, "goldValue", 500, "textValue", Label(Make("Value", 0, -40, buyBalls.transform), "+500"), "waiting", buyWaiting);
        IAPButton iap = buyBalls.AddComponent<IAPButton>();
        // The purchase result reaches IAPGoldButton only through these two callbacks.
        iap.onPurchaseComplete = gold.OnPurchaseComplete;
        iap.onPurchaseFailed = gold.OnPurchaseFailed;
        Button(buyBalls, () =>
        {
            buyWaiting.gameObject.SetActive(true);
            iap.Purchase();
        });

        // The ad object is left at the root, outside the canvas.
        Add<Admob>(Make("Admob", 0, 0), "isShowBanner", true);
    }

    public static void Play()
    {
        // The button lambdas below read play when clicked, not when built. It is assigned further
        // down, before any click can run.
        PlayControl play = null;
        Transform canvas = Make("Canvas", 0, 0).transform;
        Transform board = Make("Board", 0, 0, canvas).transform;
        // The side walls span x −100 to 0 and 720 to 820, enclosing the 720 px board, and the top
        // wall sits at 1055 + 1.5·90 = 1190.
        Wall("WallLeft", -50, 640, 100, 2000, board);
        Wall("WallRight", 770, 640, 100, 2000, board);
        Wall("WallTop", 360, Row0Y + RowStep * 1.5f, 1000, 100, board);
        GameObject wallBot = Wall("WallBot", 360, 140, 1000, 200, board);
        wallBot.tag = "WallBot";
        // As a trigger, the floor lets balls and pieces into it and reports the entry by its tag,
        // which Ball and Item check, instead of bouncing them.
        wallBot.GetComponent<BoxCollider2D>().isTrigger = true;

        GameObject ball = Make("Ball", 360, BallY, board);
        // Block and BallGold check this tag on what hits them.
        ball.tag = "Ball";
        ball.AddComponent<Image>();
        ball.AddComponent<Rigidbody2D>();
        Add<CircleCollider2D>(ball, "radius", 15f);
        GameObject line = Make("Line", 0, 0, ball.transform);
        line.AddComponent<Image>();
        // Hidden until the player aims.
        line.SetActive(false);
        Ball ballPrefab = Add<Ball>(ball, "textCount", Label(Make("Count", 0, -30, ball.transform), ""), "movementLine", line);

        // Slots 0 to 5 are blocks whose prefabIndex matches their slot, slot 6 is the black hole
        // and slot 7 the navigator.
        var blocks = new Item[8];
        for (int i = 0; i < 6; ++i)
        {
            GameObject block = Piece("Block", i, board);
            // 84 px in a 90 px cell leaves a 6 px gap between neighbours.
            Add<BoxCollider2D>(block, "size", new Vector2(84, 84));
            blocks[i] = Add<Block>(block, "textValue", Label(block, ""), "prefabIndex", i);
        }
        blocks[6] = Add<BlackHole>(Circle(Piece("BlackHole", 6, board), 30, "@"));
        blocks[7] = Add<Navigator>(Circle(Piece("Navigator", 7, board), 30, "<>"));
        GameObject ring = Circle(Piece("BallItem", 0, board), 25, "+1");
        // BallItem drops by setting this body's velocity. The gold coin gets none, since it moves
        // only by tween.
        ring.AddComponent<Rigidbody2D>();
        GameObject gold = Circle(Piece("BallGold", 0, board), 25, "$");

        GameObject faster = Button(Make("Faster", 650, 60, canvas), () => play.Faster());
        GameObject pause = Make("PauseMenu", 360, 640, canvas);
        PauseMenu menu = pause.AddComponent<PauseMenu>();
        Button(Make("Resume", 0, 100, pause.transform), menu.Close);
        // Restart runs before the reload, so its work is done while this scene still stands.
        Button(Make("Restart", 0, -100, pause.transform), () =>
        {
            menu.Restart();
            SceneLoader.LoadScene("Scenes/Play");
        });
        // Hidden only after its buttons are built as children, so they start hidden with it.
        pause.SetActive(false);
        Button(Make("Pause", 70, 60, canvas), menu.Open);

        GameObject tutorial = Make("Tutorial", 360, 600, canvas);
        GameObject hand = Make("Hand", 0, 0, tutorial.transform);
        Label(hand, "(hand)");
        Add<Tutorial>(tutorial, "hand", hand, "handtarget", Make("HandTarget", 0, -200, tutorial.transform),
            "text", Label(Make("TutorialText", 0, 150, tutorial.transform), "Drag down to aim, release to shoot"));

        GameObject boost = Make("BoostUI", 360, 640, canvas);
        boost.AddComponent<BoostUI>();
        Button(Make("Boost", 0, 50, boost.transform), () => play.StartNewGameBoost(100));
        Button(Make("New", 0, -50, boost.transform), () => play.StartNewGame());

        GameObject game = Make("Game", 0, 0, canvas);
        game.AddComponent<AudioSource>();
        // Built last, once every object it refers to exists.
        play = Add<PlayControl>(game, "userBalls", Label(Make("Balls", 600, 1240, canvas), ""),
            "textScore", Label(Make("Score", 360, 1240, canvas), ""), "textBestScore", Label(Make("Best", 120, 1240, canvas), ""),
            "ballPrefab", ballPrefab, "ballzPrefab", Add<BallItem>(ring), "ballGoldPrefab", Add<BallGold>(gold), "blockPrefabs", blocks,
            "fasterButton", faster.GetComponent<Button>(), "gameCenter", Make("GameCenter", 0, 0, canvas).AddComponent<GameCenter>(),
            "tutorial", tutorial.GetComponent<Tutorial>(), "boost", boost.GetComponent<BoostUI>(), "pauseMenu", menu);

        // A Singleton: the first copy is kept across scene loads, and the copy made by a later
        // Play load is destroyed when it wakes.
        Make("CaptureScreen", 0, 0).AddComponent<CaptureScreen>();
        Add<Admob>(Make("Admob", 0, 0), "isShowBanner", false);
    }

    public static void GameOver()
    {
        Transform canvas = Make("Canvas", 0, 0).transform;
        Make("Score", 360, 1000, canvas).AddComponent<Text>().gameObject.AddComponent<ResultScore>();
        Make("Best", 360, 900, canvas).AddComponent<Text>().gameObject.AddComponent<ResultBestScore>();

        GameObject share = Make("Share", 360, 650, canvas);
        ((RectTransform)share.transform).sizeDelta = new Vector2(300, 0);
        ShareButton shareButton = Add<ShareButton>(share, "image", share.AddComponent<Image>());
        Button(share, shareButton.Share);

        GameObject menu = Make("Menu", 360, 300, canvas);
        Button(Make("Replay", -200, 0, menu.transform), () => SceneLoader.LoadScene("Scenes/Play"));
        Button(Make("Home", 0, 0, menu.transform), () => SceneLoader.LoadScene("Scenes/Title"));
        LeaderboardButton(Make("Leaderboard", 200, 0, menu.transform));
        RateButton(Make("Rate", 0, -100, menu.transform));
        // Hidden at start. ContinuePlaying gets it as settingMenu.
        menu.SetActive(false);

        GameObject continuePlaying = Make("Continue", 360, 450, canvas);
        continuePlaying.AddComponent<Image>();
        continuePlaying.AddComponent<AudioSource>();
        Button(continuePlaying, Add<ContinuePlaying>(continuePlaying, "settingMenu", menu).Continue);

        Add<Admob>(Make("Admob", 0, 0), "isShowBanner", true);
    }

    static GameObject Make(string name, float x, float y, Transform parent = null)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        // Set after SetParent with worldPositionStays false, so x and y are relative to the
        // parent: a child at (0, −40) sits 40 px below it.
        g.transform.localPosition = new Vector3(x, y);
        return g;
    }

    // The component with its serialized fields, as the scene file holds them.
    static T Add<T>(GameObject g, params object[] fields) where T : Component, new()
    {
        T c = g.AddComponent<T>();
        // Field values go in with reflection, skipping the component's own setup.
        for (int i = 0; i < fields.Length; i += 2) Field(typeof(T), (string)fields[i]).SetValue(c, fields[i + 1]);
        return c;
    }

    static FieldInfo Field(Type t, string name)
    {
        // A private field of a base class is not returned when searching from a subclass, so the
        // search climbs base types. A name no type has ends in an exception once the chain runs
        // out.
        return t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) ?? Field(t.BaseType, name);
    }

    static Text Label(GameObject g, string text)
    {
        return Add<Text>(g, "text", text);
    }

    static GameObject Button(GameObject g, Action onClick)
    {
        // A button with no text is labelled with its object name, which Host.Click then matches.
        if (g.GetComponent<Text>() == null) Label(g, g.name);
        g.AddComponent<Button>().onClick.AddListener(onClick);
        return g;
    }

    static void RateButton(GameObject g)
    {
        // The click goes to RateGame added to the same object.
        Button(g, g.AddComponent<RateGame>().Rate);
    }

    static void LeaderboardButton(GameObject g)
    {
        Button(g, g.AddComponent<GameCenter>().ShowLeaderboard);
    }

    static Waiting Waiting(Transform parent)
    {
        // The spinner sits 40 px above its button, starts hidden, and is shown by the click
        // handler.
        GameObject g = Make("Waiting", 0, 40, parent);
        Label(g, "...");
        Waiting waiting = Add<Waiting>(g, "rotator", g.AddComponent<Image>());
        g.SetActive(false);
        return waiting;
    }

    static GameObject Wall(string name, float x, float y, float width, float height, Transform board)
    {
        GameObject g = Make(name, x, y, board);
        Add<BoxCollider2D>(g, "size", new Vector2(width, height));
        return g;
    }

    // A board piece's prefab, in its column on row 0; prefabs stay inactive.
    static GameObject Piece(string name, int col, Transform board)
    {
        // Column centres are 45 + 90·col: column 0 at x 45, column 7 at x 675.
        GameObject g = Make(name, 45 + RowStep * col, Row0Y, board);
        // Kept inactive so the prefab itself never plays. Only copies show on the board.
        g.SetActive(false);
        return g;
    }

    static GameObject Circle(GameObject g, float radius, string text)
    {
        // A trigger: balls pass through and only set off the item's trigger code.
        Add<CircleCollider2D>(g, "radius", radius, "isTrigger", true);
        Label(g, text);
        return g;
    }
}
