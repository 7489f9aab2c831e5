/*
 * Plays the game end to end under xunit: the constructor resets the engine, clears the sign-in
 * failure flag and starts the host on a new temporary folder; each test then drives clicks, mouse
 * drags and frames, lets time pass with Host.Wait, and checks scene objects, texts, PlayerPrefs,
 * SaveGame and Debug.log. Helpers find Text objects by exact GameObject name, snapshot the board
 * as sorted strings, seed a saved game as JSON in the GamePlay key before loading the Play scene,
 * and aim shots by dragging. Parallel runs are turned off because every test resets and reads the
 * same static engine state, such as Time.timeScale and PlayerPrefs.
 */
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the scenes that example/ builds, from a new start on an empty data folder.
public class GameTests
{
    /// <summary>
    /// xunit builds a new instance for each test, so each test gets its own folder; tests that
    /// restart pass the same folder again so saved data carries over.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory().FullName;

    public GameTests()
    {
        // signInFails is static, so it is cleared here or a test that set it to true would leak
        // into the next one.
        Engine.Reset();
        PlayGamesPlatform.signInFails = false;
        Host.Start(dir);
    }

    static Text[] Texts(string name) { return Object.FindObjectsOfType<Text>().Where(t => t.gameObject.name == name).ToArray(); }
    /// <summary>
    /// Single throws when no Text or more than one Text has that name.
    /// </summary>
    static string Text(string name) { return Texts(name).Single().text; }
    static T Find<T>() { return Object.FindObjectsOfType<T>().FirstOrDefault(); }
    static bool Logged(string text) { return Debug.log.Any(l => l.Contains(text)); }
    static Vector3 Lowest(string name) { return Texts(name).OrderBy(t => t.transform.position.y).First().transform.position; }

    static string[] Board()
    {
        // Only Text objects on GameObjects named with a (Clone) suffix count, and positions are
        // rounded to whole numbers: a Block(Clone) at (123.6, 980.2) showing 5 gives "Block(Clone)
        // 124 980 5". Sorting makes two snapshots comparable regardless of find order.
        return Object.FindObjectsOfType<Text>().Where(t => t.gameObject.name.EndsWith("(Clone)"))
            .Select(t => string.Format("{0} {1:0} {2:0} {3}", t.gameObject.name, t.transform.position.x, t.transform.position.y, t.text)).OrderBy(s => s).ToArray();
    }

    static void Play(string blocks = null)
    {
        // With blocks given, the save starts at score 1 with one ball at (360, 215); with null,
        // whatever save exists is loaded.
        if (blocks != null) PlayerPrefs.SetString("GamePlay", "{\"score\":1,\"ballCount\":1,\"x\":360,\"y\":215,\"blocks\":[" + blocks + "]}");
        SceneManager.LoadScene("Scenes/Play");
        Host.Wait(1);
    }

    // Drags down from the balls so that they shoot straight at target; says whether the aim line showed.
    static bool ShootAt(Vector3 target)
    {
        // Direction from the ball to the target in the x-y plane, scaled to length 100; the drag
        // goes the opposite way, so a target straight above the ball gives d = (0, 100) and a drag
        // from (360, 700) to (360, 600).
        Vector2 d = ((Vector2)(target - Find<Ball>().transform.position)).normalized * 100;
        Input.SetMouse(true, new Vector3(360, 700));
        Engine.Frame();
        Input.SetMouse(true, new Vector3(360 - d.x, 700 - d.y));
        Engine.Frame();
        bool aimed = GameObject.Find("Line") != null;
        Input.SetMouse(false, new Vector3(360 - d.x, 700 - d.y));
        Engine.Frame();
        // True only if the Line object existed while the mouse was held and is gone after release.
        return aimed && GameObject.Find("Line") == null;
    }

    static void WaitForRound()
    {
        // Polls at most 60 times, half a second each, while an object named Faster exists, then
        // waits half a second more.
        for (int i = 0; i < 60 && GameObject.Find("Faster") != null; ++i) Host.Wait(0.5f);
        Host.Wait(0.5f);
    }

    // A block one row above the bottom, too strong to break, ends the game after a shot.
    static void GameOver()
    {
        Play("{\"row\":8,\"col\":0,\"type\":\"Block\",\"index\":0,\"Value\":1000}");
        ShootAt(new Vector3(700, 1000));
        WaitForRound();
        Host.Wait(1);
    }

    [Fact]
    public void ARoundBreaksBlocksCollectsGoldAndRingsAndMovesTheRowsDown()
    {
        Host.Click("Play");
        Host.Wait(1);
        // A block showing 1 would break on the first hit, so a stronger one is picked to keep the
        // same Text alive for the checks below.
        Text block = Texts("Block(Clone)").First(t => t.text != "1");
        string value = block.text;
        Assert.True(ShootAt(block.transform.position));
        WaitForRound();
        // One hit lowers the value by one, so "3" becomes "2".
        Assert.Equal((int.Parse(value) - 1).ToString(), block.text);
        // Compared to one decimal place; the block has moved down by one row step.
        Assert.Equal(Scenes.Row0Y - 2 * Scenes.RowStep, block.transform.position.y, 1);
        // Some board entry sits at the row just below Row0Y, so a new row was added.
        Assert.Contains(Board(), s => s.Contains(" " + (Scenes.Row0Y - Scenes.RowStep) + " "));
        Assert.Equal(new[] { "2", "2" }, new[] { Text("Score"), Text("Best") });

        ShootAt(Lowest("BallGold(Clone)"));
        WaitForRound();
        // Hitting the lowest gold item gives one ball in the Balls counter.
        Assert.Equal("1", Text("Balls"));
        ShootAt(Lowest("BallItem(Clone)"));
        WaitForRound();
        int balls = Object.FindObjectsOfType<Ball>().Length;
        Assert.True(balls > 1);
        // The Count text shows x followed by the number of Ball objects, such as x2.
        Assert.Equal("x" + balls, Text("Count"));
    }

    [Fact]
    public void WithAHundredBallsTheBoostedGameSpendsThemForAnExtraBall()
    {
        // With 150 balls, the boost shown at start costs 100, leaving 50, and adds a second ball.
        SaveGame.Ball = 150;
        Host.Click("Play");
        Assert.NotNull(GameObject.Find("BoostUI"));
        Host.Click("Boost");
        Host.Wait(1);
        Assert.Null(GameObject.Find("BoostUI"));
        Assert.Equal("50", Text("Balls"));
        Assert.Equal(2, Object.FindObjectsOfType<Ball>().Length);
        Assert.NotEmpty(Board());
    }

    [Fact]
    public void TheGameComesBackAfterARestart()
    {
        Play();
        ShootAt(new Vector3(300, 1000));
        WaitForRound();
        string[] board = Board();
        // A second start on the same folder must rebuild the board exactly, with the score of 2
        // from the one shot.
        Engine.Reset();
        Host.Start(dir);
        Host.Click("Play");
        Assert.Equal(board, Board());
        Assert.Equal("2", Text("Score"));
    }

    [Fact]
    public void ABlackHoleTurnsBallsBackAndANavigatorGoesAfterTheShot()
    {
        Play("{\"row\":3,\"col\":2,\"type\":\"BlackHole\"}");
        BlackHole hole = Find<BlackHole>();
        ShootAt(hole.transform.position);
        WaitForRound();
        // Assert.True with == is used rather than Assert.Null because a destroyed Unity object
        // compares equal to null only through UnityEngine.Object's == operator.
        Assert.True(hole == null);
        // The ball ends within 15 of x = 360.
        Assert.InRange(Find<Ball>().transform.position.x, 345, 375);

        Play("{\"row\":3,\"col\":5,\"type\":\"Navigator\"},{\"row\":8,\"col\":1,\"type\":\"Navigator\"}");
        // Sorted by y, so navigators[1] is the one placed higher on screen.
        Navigator[] navigators = Object.FindObjectsOfType<Navigator>().OrderBy(n => n.transform.position.y).ToArray();
        ShootAt(navigators[1].transform.position);
        Host.Wait(0.2f);
        // The aimed navigator still exists 0.2 seconds into the shot and is only gone once the
        // round ends.
        Assert.True(navigators[1] != null);
        WaitForRound();
        Assert.All(navigators, n => Assert.True(n == null));
        Assert.NotNull(GameObject.Find("Pause"));
    }

    [Fact]
    public void FasterSpeedsTheShotUpUntilTheRoundEnds()
    {
        Play();
        ShootAt(new Vector3(300, 1000));
        Host.Click("Faster");
        // Each Faster click raises timeScale by one, up to 3, where the button goes away; the
        // round's end puts it back to 1.
        Assert.Equal(2, Time.timeScale);
        Host.Click("Faster");
        Assert.Equal(3, Time.timeScale);
        Assert.Null(GameObject.Find("Faster"));
        WaitForRound();
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ThePauseMenuStopsTimeRestoresItAndRestarts()
    {
        Play("{\"row\":3,\"col\":2,\"type\":\"Block\",\"index\":0,\"Value\":50}");
        ShootAt(new Vector3(300, 1000));
        Host.Click("Faster");
        Host.Click("Pause");
        Assert.Equal(0, Time.timeScale);
        Host.Click("Resume");
        // Resume restores the sped-up 2, not 1.
        Assert.Equal(2, Time.timeScale);
        Assert.Null(GameObject.Find("PauseMenu"));

        Host.Click("Pause");
        Host.Click("Restart");
        Host.Wait(1);
        // Restart drops the seeded block of value 50 and sets the score back to 1.
        Assert.DoesNotContain(Board(), s => s.EndsWith(" 50"));
        Assert.Equal("1", Text("Score"));
    }

    [Fact]
    public void TheTutorialHandMovesUntilTheFirstShot()
    {
        Play();
        Transform hand = GameObject.Find("Hand").transform;
        float y = hand.position.y;
        Host.Wait(0.5f);
        // The hand's y changes within half a second, so it is animated.
        Assert.NotEqual(y, hand.position.y);
        ShootAt(new Vector3(300, 1000));
        Assert.Null(GameObject.Find("Hand"));
        Assert.Equal("When a tile touches the ground,\nYou lose", Text("TutorialText"));
        // After 3.5 more seconds the whole Tutorial object is gone.
        Host.Wait(3.5f);
        Assert.Null(GameObject.Find("Tutorial"));
    }

    [Fact]
    public void ABlockOnTheBottomEndsTheGameWithAScreenshotAndThePostedScore()
    {
        GameOver();
        Assert.Equal("2", Text("Score"));
        Assert.True(File.Exists(Path.Combine(dir, "screenshot.png")));
        Assert.True(Logged("ReportScore 2 LEADERBOARD_ID"));
        // The save still holds the 1000 block after the game ends.
        Assert.Contains("1000", PlayerPrefs.GetString("GamePlay"));
    }

    [Fact]
    public void TheGameOverScreenShowsTheResultAndSharesTheScreenshot()
    {
        GameOver();
        Assert.Equal("BEST 2", Text("Best"));
        // The share image is as tall as the screen.
        Assert.Equal(Screen.height, Find<ShareButton>().GetComponent<Image>().sprite.texture.height);
        Host.Click("Share");
        Assert.True(Logged("https://play.google.com/store/apps/details?id=" + Application.identifier + " " + Path.Combine(dir, "screenshot.png")));
    }

    [Fact]
    public void ContinueRevivesOnceWithTheBoardCleared()
    {
        GameOver();
        Host.Click("Continue");
        Host.Wait(3);
        Assert.Equal("2", Text("Score"));
        // Continue removes the 1000 block but leaves other board texts, and keeps the score.
        Assert.DoesNotContain(Board(), s => s.EndsWith(" 1000"));
        Assert.NotEmpty(Board());

        GameOver();
        // A second game over offers no Continue, only Replay, and the saved game is deleted.
        Assert.Null(GameObject.Find("Continue"));
        Assert.NotNull(GameObject.Find("Replay"));
        Assert.False(PlayerPrefs.HasKey("GamePlay"));
    }

    [Fact]
    public void OnTimeUpTheSaveIsClearedAndTheMenuShows()
    {
        // Set to mobile data before the game over; after Continue, Replay is still absent at 7.5
        // seconds and present by 10.5.
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        GameOver();
        Host.Click("Continue");
        Host.Wait(7.5f);
        Assert.Null(GameObject.Find("Replay"));
        Host.Wait(3);
        Assert.NotNull(GameObject.Find("Replay"));
        Assert.False(PlayerPrefs.HasKey("GamePlay"));
    }

    [Fact]
    public void TheLeaderboardKeepsTheBestUnsentScoreAndSendsItAfterSignIn()
    {
        PlayGamesPlatform.Instance.SignOut();
        PlayGamesPlatform.signInFails = true;
        GameCenter center = Find<GameCenter>();
        center.PostScore(120, false);
        center.PostScore(90, false);
        // Of 120 and 90, the stored unsent score stays at the higher 120; 150 then replaces it.
        Assert.Equal(120, PlayerPrefs.GetInt("NotPostScore"));
        center.PostScore(150, false);
        Host.Click("Leaderboard");
        // With sign-in failing, the Leaderboard click reports nothing.
        Assert.False(Logged("ReportScore"));

        PlayGamesPlatform.signInFails = false;
        Host.Click("Leaderboard");
        Assert.True(Logged("ReportScore 150 LEADERBOARD_ID"));
        // After a successful sign-in, 150 is reported and the stored key removed; the next click
        // then shows the leaderboard.
        Assert.False(PlayerPrefs.HasKey("NotPostScore"));
        Host.Click("Leaderboard");
        Assert.True(Logged("Leaderboard LEADERBOARD_ID: 150"));
    }

    [Fact]
    public void TheShopSellsABallColourThatIsKeptAndPlayed()
    {
        SaveGame.Ball = 250;
        Host.Click("Ball2");
        // Ball2 costs more than 250, so a popup appears and the OK click closes it.
        Assert.Equal("NOT ENOUGH BALL", Text("PopupOK"));
        Host.Click("OK");
        Assert.Empty(Texts("PopupOK"));
        Host.Click("Ball1");
        // Ball1 costs 200 of the 250.
        Assert.Equal(50, SaveGame.Ball);

        Engine.Reset();
        Host.Start(dir);
        // After a restart, the bought choice stays highlighted at x = 285 and two colours stay
        // locked.
        Assert.Equal(285, Texts("Highlight").Single().transform.position.x);
        Assert.Equal(2, Texts("Lock").Length);
        Host.Click("Play");
        Assert.Equal(new Color(1, 0.3f, 0.3f), Find<Ball>().GetComponent<Image>().color);
    }

    [Fact]
    public void AWatchedVideoGivesBalls()
    {
        Host.Click("WatchVideo");
        Assert.Null(GameObject.Find("Waiting"));
        // A click right after start gives no Waiting object and no balls; after 1.5 seconds the
        // same click shows Waiting and gives 50 balls 2 seconds later.
        Assert.Equal(0, SaveGame.Ball);
        Host.Wait(1.5f);
        Host.Click("WatchVideo");
        Assert.NotNull(GameObject.Find("Waiting"));
        Host.Wait(2);
        Assert.Null(GameObject.Find("Waiting"));
        Assert.Equal(50, SaveGame.Ball);
    }

    [Fact]
    public void BallsComeOnlyFromAPaidPurchase()
    {
        Host.Click("BuyBalls");
        Assert.NotNull(GameObject.Find("Waiting"));
        Host.Wait(1);
        Assert.Null(GameObject.Find("Waiting"));
        Assert.Equal(0, SaveGame.Ball);
        // Without PayNextPurchase the purchase gives nothing; with it, the same click gives 500
        // balls.
        IAPButton.PayNextPurchase();
        Host.Click("BuyBalls");
        Host.Wait(1);
        Assert.Equal(500, SaveGame.Ball);
    }

    [Fact]
    public void AdsShowPauseRewardReloadAndTheSecondAdmobGoes()
    {
        Admob admob = Admob.Instance;
        RewardEvent reward = null;
        admob.OnVideoCompleted += (sender, e) => reward = e;
        admob.ShowVideo();
        Host.Wait(0.1f);
        // The first video's reward event arrives within 0.1 seconds, not rewarded.
        Assert.False(reward.IsRewarded);

        Host.Wait(3.5f);
        admob.ShowInterstitial();
        // The interstitial sets timeScale to 0 until it closes about 1.5 seconds later.
        Assert.Equal(0, Time.timeScale);
        Host.Wait(1.5f);
        Assert.Equal(1, Time.timeScale);
        admob.ShowVideo();
        // Showing a video marks it unloaded at once; both ads are loaded again 2 seconds after it
        // rewards.
        Assert.False(admob.IsVideoLoaded);
        Host.Wait(1.5f);
        Assert.True(reward.IsRewarded);
        Host.Wait(2);
        Assert.True(admob.IsVideoLoaded && admob.IsInterstitialLoaded);

        Assert.True(Logged("Ad: banner shown"));
        Host.Click("Play");
        Host.Wait(0.1f);
        Assert.True(Logged("Ad: banner hidden"));
        // Loading the Play scene keeps the one Admob object.
        Assert.Same(admob, Object.FindObjectsOfType<Admob>().Single());
    }

    [Fact]
    public void RateOpensTheStorePageOfTheApp()
    {
        Host.Click("Rate");
        Assert.True(Logged("OpenURL https://play.google.com/store/apps/details?id=" + Application.identifier));
    }
}
