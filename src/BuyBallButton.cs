/*
 * A shop entry for one ball colour. It unlocks the colour by spending the saved ball currency,
 * stores ownership in PlayerPrefs and publishes the chosen index and colour to UserBall. Entry 0
 * is always owned and shows UserBall's default colour. The static currentSelection lets only one
 * entry keep its highlight on.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyBallButton : MonoBehaviour
{
    [SerializeField]
    private int index;
    [SerializeField]
    private Color color;
    [SerializeField]
    private GameObject theLock;
    [SerializeField]
    private GameObject highlight;
    [SerializeField]
    private Image ball;
    [SerializeField]
    private int price = 200;

    new AudioSource audio;

    /// <summary>
    /// PlayerPrefs key for this entry's ownership, with the index appended; the stored value is
    /// never read, only whether the key exists.
    /// </summary>
    string KEY
    {
        get
        {
            return "BallColorOwned" + index;
        }
    }

    static BuyBallButton currentSelection;
    bool owned;

    void OnValidate()
    {
        // Runs in the editor, so the swatch previews the configured colour.
        ball.color = color;
    }

    void Start()
    {
        audio = GetComponent<AudioSource>();
        // An entry counts as owned if it is entry 0 or if its key was saved by an earlier
        // purchase.
        owned = index == 0 || PlayerPrefs.HasKey(KEY);
        if (owned)
        {
            theLock.SetActive(false);
        }
        if (index == 0)
        {
            color = UserBall.Instance.DefaultColor;
            ball.color = color;
        }
        // The entry whose index matches UserBall's saved selection becomes the current selection,
        // so its highlight stays on.
        if (UserBall.Instance.SelectedIndex == index)
        {
            Select();
        }
        else
        {
            highlight.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        // Any entry being destroyed clears the shared static, so no later scene keeps a reference
        // to a destroyed button.
        if (currentSelection)
        {
            currentSelection = null;
        }
    }


    public void OnClick()
    {
        if(SaveGame.SoundFx)
        {
            audio.Play();
        }

        if (owned)
        {
            Select();
        }
        else
        {
            // Example: with price 200 and 150 balls, the popup shows and nothing changes; with 250
            // balls, 50 remain after the purchase.
            if (price > SaveGame.Ball)
            {
                PopupOK.Show("NOT ENOUGH BALL", transform.root);
                return;
            }

            owned = true;
            SaveGame.Ball -= price;
            PlayerPrefs.SetInt(KEY, 1);
            theLock.SetActive(false);
            Select();
        }
    }

    void Select()
    {
        // The previous selection's highlight is turned off before this entry takes over.
        if (currentSelection)
        {
            currentSelection.highlight.SetActive(false);
        }
        currentSelection = this;

        UserBall.Instance.SelectedIndex = this.index;
        UserBall.Instance.SelectedColor = this.color;
        highlight.SetActive(true);
    }
}
