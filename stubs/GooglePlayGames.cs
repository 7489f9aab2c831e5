// Stand-in for the Play Games sign-in service (GooglePlayGames): a local user that signs in and a
// leaderboard kept per id in memory, best score first; nothing leaves the machine. A test may set
// signInFails.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames;

public class PlayGamesPlatform : ISocialPlatform, ILocalUser
{
    public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();
    public static bool signInFails;
    readonly Dictionary<string, long> scores = new Dictionary<string, long>();

    public static void Activate() { Social.Active = Instance; }

    public bool authenticated { get; private set; }
    public ILocalUser localUser { get { return this; } }

    public void Authenticate(Action<bool> callback)
    {
        authenticated = !signInFails;
        callback(authenticated);
    }

    public void SignOut() { authenticated = false; }

    public void ReportScore(long score, string board, Action<bool> callback)
    {
        if (authenticated)
        {
            scores[board] = Math.Max(score, scores.GetValueOrDefault(board));
            Debug.Log("ReportScore " + score + " " + board);
        }
        callback(authenticated);
    }

    public void ShowLeaderboardUI(string board) { Debug.Log("Leaderboard " + board + ": " + scores.GetValueOrDefault(board)); }
}
