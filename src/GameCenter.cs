/*
 * Signs in to Google Play Games and posts scores to one leaderboard, keeping the best unposted
 * score in PlayerPrefs under the NotPostScore key. Awake activates the platform and Start logs in.
 * A successful login reposts any saved score and deletes the key once that repost succeeds.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class GameCenter : MonoBehaviour
{
    private const string pref = "NotPostScore";
    private string leaderboardId
    {
        get
        {
            return "LEADERBOARD_ID";
        }
    }

    private void Awake()
    {
        PlayGamesPlatform.Activate();
    }

    private void Start()
    {
        if (!Social.localUser.authenticated)
        {
            Login();
        }
    }

    private void Login()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                int score = PlayerPrefs.GetInt(pref, 0);
                if (score > 0)
                {
                    PostScore(score, true);
                }
            }
        });
    }

    /// <summary>
    /// repost is true only for the saved-score retry: on success the saved key is cleared, on
    /// failure it is left. A fresh score that fails or can't be sent is saved instead.
    /// </summary>
    public void PostScore(int score, bool repost)
    {
        if (Social.localUser.authenticated)
        {
            Social.ReportScore(score, leaderboardId, (bool success) =>
            {
                if (success)
                {
                    if (repost)
                    {
                        PlayerPrefs.DeleteKey(pref);
                    }
                }
                else
                {
                    if (!repost)
                    {
                        Save(score);
                    }
                }
            });
        }
        else
        {
            Save(score);
        }
    }

    private void Save(int score)
    {
        int bestScore = PlayerPrefs.GetInt(pref, 0);
        // Keeps only the highest pending score: with 120 saved, saving 90 changes nothing, while
        // saving 150 replaces it.
        if (score > bestScore)
        {
            PlayerPrefs.SetInt(pref, score);
        }
    }

    public void ShowLeaderboard()
    {
        if (Social.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardId);
        }
        else
        {
            // Logs in instead of showing the board; the caller must ask again after login.
            Login();
        }
    }
}
