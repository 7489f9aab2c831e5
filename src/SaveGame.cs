/*
 * Player settings kept in PlayerPrefs: the ball count, the best score, and a sound flag that reads
 * as on until it is stored as anything but 1.
 */
using UnityEngine;

public static class SaveGame
{
    public static int Ball
    {
        get { return PlayerPrefs.GetInt("Ball", 0); }
        set { PlayerPrefs.SetInt("Ball", value); }
    }

    public static int BestScore
    {
        get { return PlayerPrefs.GetInt("BestScore", 0); }
        set { PlayerPrefs.SetInt("BestScore", value); }
    }

    public static bool SoundFx
    {
        get { return PlayerPrefs.GetInt("SoundFx", 1) == 1; }
    }
}
