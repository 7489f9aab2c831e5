/*
 * Keeps the shop's chosen ball colour and index in PlayerPrefs through one shared instance. The
 * colour is stored as three floats and reads as white until first set.
 */
using UnityEngine;

/// <summary>
/// The ball colour chosen in the shop, kept in PlayerPrefs.
/// </summary>
public class UserBall
{
    public static readonly UserBall Instance = new UserBall();

    public Color DefaultColor
    {
        get { return Color.white; }
    }

    public int SelectedIndex
    {
        get { return PlayerPrefs.GetInt("BallSelected", 0); }
        set { PlayerPrefs.SetInt("BallSelected", value); }
    }

    public Color SelectedColor
    {
        get
        {
            // Only the red key is checked, since the setter always writes red, green and blue
            // together.
            if (!PlayerPrefs.HasKey("BallColorR"))
            {
                return DefaultColor;
            }
            // Alpha is not stored, so the colour comes back with the constructor's alpha of 1.
            return new Color(PlayerPrefs.GetFloat("BallColorR"), PlayerPrefs.GetFloat("BallColorG"), PlayerPrefs.GetFloat("BallColorB"));
        }
        set
        {
            PlayerPrefs.SetFloat("BallColorR", value.r);
            PlayerPrefs.SetFloat("BallColorG", value.g);
            PlayerPrefs.SetFloat("BallColorB", value.b);
        }
    }
}
