// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms), forwarding to
// Social.Active, and for its scene loading (UnityEngine.SceneManagement).
using System;

namespace UnityEngine
{
    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active;
        public static SocialPlatforms.ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The scene loads at the start of the next frame, as Unity's LoadScene does.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.nextScene = sceneName; }
    }
}
