/*
 * Runs one round of the ball-shooting game. The player drags downward to aim; on release every
 * ball is shot along the reverse of the drag with staggered delays. Balls report back through
 * OnBallStand and join the first ball to land. When the last one lands, CompletedOneShot raises
 * the score, collects dropped balls and gold, spawns a new row of blocks and moves all blocks
 * down, then saves. Counters such as blockMoveCount and ballMovingCount are kept by item callbacks
 * and awaited by coroutines. isReady gates input between rounds. A Block reaching the bottom wall
 * ends the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;


public class PlayControl : MonoBehaviour
{
    [SerializeField]
    private Text userBalls;
    [SerializeField]
    private Text textScore;
    [SerializeField]
    private Text textBestScore;
    [SerializeField]
    private Ball ballPrefab;
    [SerializeField]
    private BallItem ballzPrefab;
    [SerializeField]
    private BallGold ballGoldPrefab;
    [SerializeField]
    private Item[] blockPrefabs;
    [SerializeField]
    private Button fasterButton;
    [SerializeField]
    private GameCenter gameCenter;
    [SerializeField]
    private Tutorial tutorial;
    [SerializeField]
    private BoostUI boost;
    [SerializeField]
    private PauseMenu pauseMenu;
    List<Ball> balls = new List<Ball>();
    List<Item> blocks = new List<Item>();
    /// <summary>
    /// Navigators and black holes activated during the current shot; both lists are cleared once
    /// the shot resolves.
    /// </summary>
    List<Navigator> activeNavigators = new List<Navigator>();
    List<BlackHole> activeBlackHoles = new List<BlackHole>();
    /// <summary>
    /// Ball pickups still falling after being hit, and those that have landed but not yet joined
    /// the ball stack.
    /// </summary>
    List<BallItem> droppingBalls = new List<BallItem>();
    List<BallItem> droppedBalls = new List<BallItem>();
    /// <summary>
    /// Horizontal spacing between adjacent columns, taken from the first two block prefabs.
    /// </summary>
    float blockDistance;
    Vector2 touchPosDown, touchPosHeldDown, touchPosUp;
    int score = 1;
    /// <summary>
    /// Blocks still moving down; each MoveDown adds one and each completion callback subtracts one,
    /// and coroutines wait for it to reach 0.
    /// </summary>
    int blockMoveCount;
    /// <summary>
    /// Balls shot and not yet back; CheckBlackHoles and OnBallStand use it to tell when the shot
    /// has ended.
    /// </summary>
    int ballMovingCount;
    int reviveCount;
    int bestScore;
    int userGold;
    /// <summary>
    /// Gold picked up during the current shot, added to SaveGame.Ball only when the shot completes.
    /// </summary>
    int collectedGold;
    float shootTime;
    bool isGameOver;
    /// <summary>
    /// True only while the player may aim and shoot; cleared on release and set again when the next
    /// round is laid out.
    /// </summary>
    bool isReady;


    // Use this for initialization
    void Start()
    {
        // Requires blockPrefabs[0] and [1] to sit in neighbouring columns; SpawnBlock also uses
        // blockPrefabs[col] as the anchor for columns 0 to 7, so at least 8 prefabs are needed.
        blockDistance = Mathf.Abs((blockPrefabs[1].transform.position - blockPrefabs[0].transform.position).x);
        for (int i = 0; i < blockPrefabs.Length; ++i)
        {
            blockPrefabs[i].distance = blockDistance;
        }

        // The template ball takes the colour chosen in the shop and stays hidden; SpawnBall clones
        // it.
        ballPrefab.GetComponent<Image>().color = UserBall.Instance.SelectedColor;
        ballPrefab.gameObject.SetActive(false);
        fasterButton.gameObject.SetActive(false);
        blockMoveCount = 0;
        ballMovingCount = 0;
        collectedGold = 0;

        bool loadedTheSave = LoadSave();
        if(loadedTheSave)
        {
            boost.gameObject.SetActive(false);
            if(GamePlaySave.IsReviving)
            {
                // Each loaded block is marked for revival and counted in reviveCount;
                // OnBlockRemoved counts them back down.
                for(int i = 0; i < blocks.Count; ++i)
                {
                    ++reviveCount;
                    blocks[i].Revive();
                }
                StartCoroutine(Revive());
            }
            else
            {
                isReady = true;
            }
        }
        else if(SaveGame.Ball >= 100)
        {
            // Without a save and with at least 100 balls, the boost panel is shown and the round
            // waits for StartNewGame or StartNewGameBoost to be called.
            boost.gameObject.SetActive(true);
            tutorial.gameObject.SetActive(false);
        }
        else
        {
            StartNewGame();
        }

        // LoadSave and OnStartNewGame spawn balls before their first yield, so the ball labels are
        // set here from the full count.
        SetCountBall();


        userGold = SaveGame.Ball;
        userBalls.text = userGold.ToString();
        bestScore = SaveGame.BestScore;
        textScore.text = score.ToString();
        textBestScore.text = bestScore.ToString();
    }

    private IEnumerator OnStartNewGame()
    {
        boost.gameObject.SetActive(false);
        tutorial.gameObject.SetActive(true);

        SpawnBall();
        SpawnBlocks();
        MoveBlocksDown();
        yield return new WaitUntil(() => blockMoveCount == 0);
        isReady = true;
    }

    public void StartNewGame()
    {
        StartCoroutine(OnStartNewGame());
    }

    /// <summary>
    /// This call spawns one extra ball and OnStartNewGame spawns another before its first yield, so
    /// a boosted game starts with two balls; SetCountBall then labels both.
    /// </summary>
    public void StartNewGameBoost(int value)
    {
        SaveGame.Ball -= value;
        userGold = SaveGame.Ball;
        userBalls.text = userGold.ToString();
        SpawnBall();

        StartCoroutine(OnStartNewGame());
        SetCountBall();
    }

    /// <summary>
    /// Restores a saved round: the ball count, all at the saved position, plus each block by row,
    /// column and type. Returns false when GamePlaySave has nothing to load.
    /// </summary>
    bool LoadSave()
    {
        int ballCount = 0;
        Vector3 ballPos = ballPrefab.transform.position;
        JSONArray blocksInfo = null;
        if (GamePlaySave.Load(ref score, ref ballCount, ref ballPos, ref blocksInfo))
        {

            for(int i = 0; i < ballCount; ++i)
            {
                Ball ball = SpawnBall();
                ball.transform.position = ballPos;
            }

            foreach(JSONObject block in blocksInfo)
            {
                int row = block["row"];
                int col = block["col"];

                Item newitem = null;
                // Unknown type strings spawn nothing, and that entry is skipped.
                switch(block["type"].Value)
                {
                    case "Block":
                        JSONNode index = block["index"];
                        // For a plain block, "index" picks the prefab from blockPrefabs and
                        // "Value" restores its number.
                        newitem = SpawnBlock(col, blockPrefabs[index], block["Value"].AsInt);
                        break;
                    case "BallGold":
                        newitem = SpawnBlock(col, ballGoldPrefab, 0);
                        break;
                    case "BallItem":
                        newitem = SpawnBlock(col, ballzPrefab, 0);
                        break;
                    case "BlackHole":
                        BlackHole blackholeitem = null;
                        // The last BlackHole found in blockPrefabs is used; the Navigator case
                        // searches the same way.
                        foreach(Item item in blockPrefabs)
                        {
                            if( item is BlackHole)
                            {
                                blackholeitem = (BlackHole)item;
                            }
                        }
                        newitem = SpawnBlock(col, blackholeitem, 0);
                        break;
                    case "Navigator":
                        Navigator navigator = null;
                        foreach (Item item in blockPrefabs)
                        {
                            if (item is Navigator)
                            {
                                navigator = (Navigator)item;
                            }
                        }
                        newitem = SpawnBlock(col, navigator, 0);
                        break;
                }

                if(newitem != null)
                {
                    // Items spawn at the top anchor, so SetRow moves each one to its saved row.
                    newitem.SetRow(row);
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Revival: after half a second every block is exploded, then after another half second a fresh
    /// row is spawned and moved down. IsRevived is set so ContinuePlaying offers no second revive.
    /// </summary>
    IEnumerator Revive()
    {
        yield return new WaitForSeconds(0.5f);
        // The loop relies on each Boom leading to OnBlockRemoved taking the block out of the list.
        while (blocks.Count > 0)
        {
            blocks[0].Boom();
        }
        yield return new WaitForSeconds(0.5f);
        SpawnBlocks();
        MoveBlocksDown();
        yield return new WaitUntil(() => blockMoveCount == 0);

        GamePlaySave.IsReviving = false;
        GamePlaySave.IsRevived = true;

        isReady = true;
    }

    void Update()
    {
        bool activeOtherWindow = pauseMenu.gameObject.activeInHierarchy;
        if ((balls.Count == 0) || activeOtherWindow)
        {
            return;
        }
        if (isGameOver)
        {
            // After game over, only the aim line is cleared each frame and no input is handled.
            balls[0].ClearMovementLine();
            return;
        }

        if (TouchControl.IsMouseDown() || TouchControl.IsTouchBegan())
        {
            // The press position is stored even when not ready, so a drag that began before the
            // round was ready still has a start point.
            touchPosDown = TouchControl.Position();
            touchPosHeldDown = touchPosDown;
        }

        if (isReady == false)
        {
            return;
        }
        if (TouchControl.IsMouseHeldDown() || TouchControl.IsTouchMoved())
        {
            Vector2 mousePos = TouchControl.Position();
            // A frame with no pointer movement leaves the current aim line in place.
            if (touchPosHeldDown == mousePos)
            {
                return;
            }
            touchPosHeldDown = mousePos;
            ClearMovementLine();
            // Aiming needs the pointer to be more than one pixel below where it was pressed; balls
            // fly the opposite way, upward.
            if (touchPosHeldDown.y + 1 < touchPosDown.y)
            {
                Vector2 velocity = GetVelocity(touchPosHeldDown);
                float magnitude = (touchPosHeldDown - touchPosDown).magnitude;
                // The line length is the drag distance over four screen widths; with a
                // 1080-pixel-wide screen, a 432-pixel drag gives 432 / 4320 = 0.1.
                magnitude /= (Screen.width << 2);
                balls[0].DrawMovementLine(velocity, magnitude);
            }
        }
        else if (TouchControl.IsMouseUp() || TouchControl.IsTouchEnd())
        {
            touchPosUp = TouchControl.Position();
            if (touchPosUp.y + 1 < touchPosDown.y)
            {
                isReady = false;
                shootTime = Time.time;
                Vector2 velocity = GetVelocity(touchPosUp);
                for (int i = 0; i < balls.Count; ++i)
                {
                    ++ballMovingCount;
                    // Ball i starts after 0.1 × i seconds, so three balls leave at 0, 0.1 and 0.2
                    // seconds; each adds one to ballMovingCount.
                    balls[i].Shoot(velocity, 0.1f * i, 0.1f);
                }

                // The list is emptied now and refilled as balls land through OnBallStand.
                balls.Clear();
                StartCoroutine(CheckBlackHoles());
                fasterButton.gameObject.SetActive(true);

                if (tutorial != null)
                {
                    tutorial.Done();
                    // Dropping the reference means the tutorial is finished only after the first
                    // valid shot.
                    tutorial = null;
                }
            }
        }
    }

    void OnApplicationQuit()
    {
        if (isGameOver)
        {
            GamePlaySave.Clear();
        }
    }

    private void ClearMovementLine()
    {
        foreach (Ball b in balls)
        {
            b.ClearMovementLine();
        }
    }

    /// <summary>
    /// While balls are in flight, waits until all moving balls are held in activated black holes,
    /// turns those holes back and clears them, then repeats. With no active holes the count stays
    /// 0, so the wait lasts until every ball has landed. Once nothing moves, the navigators hit
    /// during the shot explode.
    /// </summary>
    IEnumerator CheckBlackHoles()
    {
        while (ballMovingCount != 0)
        {
            int ballsInBlackHole = 0;
            while (ballsInBlackHole != ballMovingCount)
            {
                ballsInBlackHole = 0;
                foreach (BlackHole blackHole in activeBlackHoles)
                {
                    ballsInBlackHole += blackHole.Count;
                }
                yield return new WaitForEndOfFrame();
            }

            foreach (BlackHole blackHole in activeBlackHoles)
            {
                blackHole.TurnBack();
            }
            activeBlackHoles.Clear();
            yield return new WaitForEndOfFrame();
        }

        foreach (Navigator navigator in activeNavigators)
        {
            navigator.Boom();
        }
        activeNavigators.Clear();
    }

    void OnBallStand(Ball ball)
    {
        --ballMovingCount;
        balls.Add(ball);
        // The first ball to land becomes the anchor, and every later ball joins it.
        Ball theFirstBallStand = balls[0];

        foreach (Ball eachBall in balls)
        {
            if (eachBall != theFirstBallStand)
            {
                eachBall.Joint(theFirstBallStand);
            }
        }

        if (ballMovingCount == 0)
        {
            StartCoroutine(CompletedOneShot());
        }
    }

    /// <summary>
    /// Finishes a shot: score and best score go up first, then the coroutine waits for falling
    /// pickups to land, for the landed ones to join, and for every ball to stop moving or joining.
    /// Only then are gold committed, the next row spawned and moved down, and the round saved.
    /// </summary>
    IEnumerator CompletedOneShot()
    {
        ++score;
        textScore.text = score.ToString();
        if (score > bestScore)
        {
            bestScore = score;
            SaveGame.BestScore = bestScore;
            textBestScore.text = bestScore.ToString();
        }
        yield return new WaitUntil(() => droppingBalls.Count == 0);
        // OnBallJoint removes each pickup from droppedBalls and spawns a real ball, which is what
        // ends the next wait.
        JointBall();
        yield return new WaitUntil(() => droppedBalls.Count == 0);
        yield return new WaitForEndOfFrame();
        yield return new WaitUntil(() =>
        {
            foreach (Ball b in balls)
            {
                if (b.IsMoving || b.IsJoining)
                {
                    return false;
                }
            }
            return true;
        });

        GameSpeed.ResetSpeed();
        if (collectedGold > 0)
        {
            // Example: 300 saved balls and 4 collected gold give 304, and the counter resets for
            // the next shot.
            userGold = SaveGame.Ball + collectedGold;
            collectedGold = 0;
            SaveGame.Ball = userGold;
        }
        fasterButton.gameObject.SetActive(false);
        SpawnBlocks();
        MoveBlocksDown();
        yield return new WaitUntil(() => blockMoveCount == 0);
        if (SaveGame.SoundFx)
        {
            GetComponent<AudioSource>().Play();
        }
        SetCountBall();

        // Only rounds that still have balls are saved.
        if ((balls != null) && (balls.Count > 0))
        {
            GamePlaySave.Save(score, balls.Count, balls[0].transform.position, blocks);
        }

        isReady = true;
    }

    Ball SpawnBall()
    {
        // The clone shares the template's parent, and onStand routes its landing to OnBallStand.
        Ball ball = Instantiate(ballPrefab, ballPrefab.transform.parent);
        ball.gameObject.SetActive(true);
        ball.onStand = OnBallStand;
        if (balls.Count > 0)
        {
            // Existing balls are told to ignore the new one, and it starts at the first ball's
            // position so that new balls appear on the stack.
            foreach (Ball b in balls)
            {
                b.Ignore(ball);
            }
            ball.transform.position = balls[0].transform.position;
        }
        // The count label starts hidden; SetCountBall sets the real labels later.
        ball.SetBallCount(false, 0);
        balls.Add(ball);
        return ball;
    }

    /// <summary>
    /// Spawns a new top row: it picks 4 to 8 distinct columns out of 8. The first picked column
    /// gets a ball pickup, the second a gold pickup, and the rest random prefabs from blockPrefabs.
    /// Plain blocks get a value of score or twice score, so at score 5 each is 5 or 10.
    /// </summary>
    void SpawnBlocks()
    {
        int col = 8;
        List<int> dicedNumbers = new List<int>();
        for (int i = 0; i < col; ++i)
        {
            dicedNumbers.Add(i);
        }

        // The upper bound of the integer Random.Range is exclusive, so this is 4 to 8.
        int blockCount = Random.Range(col >> 1, col + 1);
        int[] dropIndex = new int[blockCount];
        for (int i = 0; i < blockCount; ++i)
        {
            // Drawing from the shrinking list keeps the chosen columns distinct, so the dictionary
            // keys never collide.
            int index = Random.Range(0, dicedNumbers.Count);
            dropIndex[i] = dicedNumbers[index];
            dicedNumbers.RemoveAt(index);
        }
        Dictionary<int, Item> blockDats = new Dictionary<int, Item>();
        blockDats.Add(dropIndex[0], ballzPrefab);
        blockDats.Add(dropIndex[1], ballGoldPrefab);
        for (int i = 2; i < blockCount; ++i)
        {
            Item b = blockPrefabs[Random.Range(0, blockPrefabs.Length)];
            blockDats.Add(dropIndex[i], b);
        }

        foreach (var blockData in blockDats)
        {
            int value = 0;
            if (blockData.Value is Block)
            {
                int diceValue = score;
                if (Random.Range(0, 2) == 0)
                {
                    value = diceValue;
                }
                else
                {
                    value = diceValue << 1;
                }

            }

            SpawnBlock(blockData.Key, blockData.Value, value);
        }
    }

    /// <summary>
    /// Places a clone of prefab at column col's anchor, records it in blocks and hooks the
    /// callbacks that fit its kind. Only Block gets a value and keeps the prefab's prefabIndex,
    /// which LoadSave uses to pick the prefab again.
    /// </summary>
    Item SpawnBlock(int col, Item prefab, int value)
    {
        Item colPrefab = blockPrefabs[col];
        Item block = Instantiate(prefab, colPrefab.transform.position, prefab.transform.rotation, colPrefab.transform.parent);
        blocks.Add(block);
        block.col = col;
        block.distance = colPrefab.distance;
        block.PosStart = colPrefab.transform.position;
        block.gameObject.SetActive(true);
        block.onMoveDownCompleted = OnBlockMoveDownComplete;
        block.onBoom = OnBlockRemoved;
        block.onCollideWallBot = OnCollideWallBot;
        if (block is BallItem)
        {
            BallItem ballItem = (BallItem)block;
            ballItem.onDrop = OnBallDrop;
            ballItem.onDropped = OnBallDropped;
            ballItem.onJoint = OnBallJoint;
        }
        else if (block is BallGold)
        {
            BallGold goldItem = (BallGold)block;
            goldItem.onCollect = OnCollectGold;
            goldItem.onCollected = OnCollectedGold;
        }
        else if (block is Block)
        {
            Block theBlock = (Block)block;
            theBlock.SetValue(value);
            theBlock.prefabIndex = ((Block)prefab).prefabIndex;
        }
        else if (block is OnceTimeItem)
        {
            OnceTimeItem item = (OnceTimeItem)block;
            item.onActive = OnActiveItem;
        }
        return block;
    }

    void MoveBlocksDown()
    {
        foreach (Item item in blocks)
        {
            // The counter is raised before MoveDown starts, so a callback that fires at once still
            // leaves the count right.
            ++blockMoveCount;
            item.MoveDown();
        }
    }

    void SetCountBall()
    {
        // The first ball shows the total and the others count down; with 3 balls the labels are
        // (shown, 3), (hidden, 2) and (hidden, 1).
        for (int i = 0; i < balls.Count; ++i)
        {
            balls[i].SetBallCount(i == 0, balls.Count - i);
        }
    }

    /*--- EVENT ---*/
    void OnBlockMoveDownComplete(Item block)
    {
        --blockMoveCount;
    }

    void OnBlockRemoved(Item block)
    {
        blocks.Remove(block);
        if (block.IsRevive)
        {
            --reviveCount;
        }

    }

    void OnBallDrop(Item item)
    {
        droppingBalls.Add((BallItem)item);
    }

    void OnBallDropped(Item item)
    {
        BallItem ball = (BallItem)item;
        droppingBalls.Remove(ball);

        droppedBalls.Add(ball);
    }

    void OnCollectGold(Item item)
    {
        ++collectedGold;
    }

    void OnCollectedGold(Item item)
    {
        // Shows the running total before the gold is saved at the end of the shot.
        userBalls.text = (userGold + collectedGold).ToString();
    }

    void OnCollideWallBot(Item item)
    {
        // Only plain blocks end the game, and only once, because isGameOver is checked.
        if ((item is Block) && (isGameOver == false))
        {
            StartCoroutine(OnGameOver());
        }
    }

    void OnActiveItem(Item item)
    {
        if (item is Navigator)
        {
            activeNavigators.Add((Navigator)item);
        }
        else if (item is BlackHole)
        {
            activeBlackHoles.Add((BlackHole)item);
        }
    }

    void OnBallJoint(Item item)
    {
        droppedBalls.Remove((BallItem)item);
        SpawnBall();
    }

    void JointBall()
    {
        if (droppedBalls.Count > 0)
        {
            Vector3 position = balls[0].transform.position;
            foreach (BallItem ball in droppedBalls)
            {
                ball.Joint(position);
            }
        }
    }

    /// <summary>
    /// Ends the game: stores the score for the result screen and saves the round so ContinuePlaying
    /// can revive it. It waits for the screenshot to finish, stops all items, loads the GameOver
    /// scene and posts the score.
    /// </summary>
    IEnumerator OnGameOver()
    {
        isGameOver = true;

        PlayerPrefs.SetInt("ResultScore", score);

        GamePlaySave.Save(score, balls.Count, balls[0].transform.position, blocks);

        var captureScreen = Singleton<CaptureScreen>.Instance;
        captureScreen.TakeScreenShot();
        yield return new WaitUntil(() => captureScreen.Processing == false);

        foreach (Item item in blocks)
        {
            item.StopAll();
        }

        SceneLoader.LoadScene("Scenes/GameOver");

        gameCenter.PostScore(score, false);
    }

    /// <summary>
    /// Reports a mouse-up or the first touch ending, and stores the release point in touchPosUp.
    /// </summary>
    bool IsTouchRelease
    {
        get
        {
            if (Input.GetMouseButtonUp(0))
            {
                touchPosUp = Input.mousePosition;
                return true;
            }
            else
            {
                if (Input.touchCount > 0 &&
                Input.touches[0].phase == TouchPhase.Ended)
                {
                    touchPosUp = Input.touches[0].position;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }

    Vector2 GetVelocity(Vector2 position)
    {
        const float FACTOR = 750.0f * 2.0f;
        // The direction runs from the given point back to the press point, scaled by the object's
        // world x scale times 1500.
        return (touchPosDown - position).normalized * transform.lossyScale.x * FACTOR;
    }

    public void Faster()
    {
        // The button stays visible only while GameSpeed.Faster returns true.
        fasterButton.gameObject.SetActive(GameSpeed.Faster());
    }
}
