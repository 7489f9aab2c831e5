using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// The game in play, kept as JSON in PlayerPrefs so that it comes back when Play starts again.
/// </summary>
public static class GamePlaySave
{
    private const string KEY = "GamePlay";

    // The player earned a revive: the saved game-over board is cleared when Play starts.
    public static bool IsReviving
    {
        get { return PlayerPrefs.GetInt("IsReviving", 0) == 1; }
        set { PlayerPrefs.SetInt("IsReviving", value ? 1 : 0); }
    }

    // A revive was used in this game.
    public static bool IsRevived
    {
        get { return PlayerPrefs.GetInt("IsRevived", 0) == 1; }
        set { PlayerPrefs.SetInt("IsRevived", value ? 1 : 0); }
    }

    public static void Save(int score, int ballCount, Vector3 ballPos, List<Item> blocks)
    {
        JSONArray blocksInfo = new JSONArray();
        foreach (Item item in blocks)
        {
            blocksInfo.Add(item.ToJson());
        }
        JSONObject json = new JSONObject();
        json["score"] = score;
        json["ballCount"] = ballCount;
        json["x"] = ballPos.x;
        json["y"] = ballPos.y;
        json["blocks"] = blocksInfo;
        PlayerPrefs.SetString(KEY, json.ToString());
    }

    public static bool Load(ref int score, ref int ballCount, ref Vector3 ballPos, ref JSONArray blocks)
    {
        if (!PlayerPrefs.HasKey(KEY))
        {
            return false;
        }
        JSONNode json = JSONNode.Parse(PlayerPrefs.GetString(KEY));
        score = json["score"];
        ballCount = json["ballCount"];
        ballPos = new Vector3(json["x"].AsFloat, json["y"].AsFloat, ballPos.z);
        blocks = json["blocks"].AsArray;
        return true;
    }

    public static void Clear()
    {
        PlayerPrefs.DeleteKey(KEY);
        PlayerPrefs.DeleteKey("IsReviving");
        PlayerPrefs.DeleteKey("IsRevived");
    }
}
