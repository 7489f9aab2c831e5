/*
 * A ten-second revive offer shown after a loss. An iTween countdown drains the image fill while
 * Clock flashes a random colour and plays a tick every second. Continue pauses time and shows an
 * Admob rewarded video. The video callbacks set viewed and rewarded, and Update then calls
 * OnTimeUp. That reloads the Play scene with GamePlaySave.IsReviving set, or clears the save and
 * opens the setting menu. A game that has already been revived gets no second offer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;

public class ContinuePlaying : MonoBehaviour
{
    [SerializeField]
    GameObject settingMenu;
    Image image;
    AudioSource audio;

    /// <summary>
    /// Set only by the completed callback; true if the ad reports a reward.
    /// </summary>
    bool rewarded;
    /// <summary>
    /// Set once the ad has finished or closed; Update watches it to end the offer.
    /// </summary>
    bool viewed;

    // Use this for initialization
    void Start()
    {
        Singleton<Admob>.Instance.OnVideoCompleted += OnVideoCompleted;
        Singleton<Admob>.Instance.OnVideoClose += OnVideoClosed;

        // After one revive the countdown is skipped, so OnTimeUp runs at once and ends the game.
        if (GamePlaySave.IsRevived)
        {
            OnTimeUp();
        }
        else
        {
            image = GetComponent<Image>();
            // The fill goes from 1 to 0 over 10 seconds, and OnTimeUp runs when it finishes.
            iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f,
                "to", 0.0f,
                "time", 10.0f,
                "onupdatetarget", gameObject,
                "onupdate", "SetFillAmount",
                "oncomplete", "OnTimeUp",
                "easetype", iTween.EaseType.linear));

            audio = GetComponent<AudioSource>();
            InvokeRepeating("Clock", 1.0f, 1.0f);
        }
    }

    private void OnDestroy()
    {
        var admob = Singleton<Admob>.Instance;
        if (admob)
        {
            admob.OnVideoCompleted -= OnVideoCompleted;
            admob.OnVideoClose -= OnVideoClosed;
        }
    }

    void OnApplicationQuit()
    {
        ResetGameState();
    }

    void Update()
    {
        // The video callbacks only set flags, so the result of the ad is applied here while the
        // panel is still active.
        if (viewed && gameObject.activeInHierarchy)
            OnTimeUp();
    }

    void SetFillAmount(float amount)
    {
        image.fillAmount = amount;
    }

    private void Clock()
    {
        Color color = Color.black;
        color.r = UnityEngine.Random.Range(0, 256) / 255.0f;
        color.g = UnityEngine.Random.Range(0, 256) / 255.0f;
        color.b = UnityEngine.Random.Range(0, 256) / 255.0f;

        image.color = color;

        audio.Play();
    }

    void OnTimeUp()
    {
        CancelInvoke("Clock");
        // The revive happens only when the ad was both watched and rewarded; a closed ad without a
        // reward ends the game like a timeout.
        if (viewed && rewarded)
        {
            // PlayControl reads this flag when the Play scene starts, revives the saved blocks and
            // then clears the flag.
            GamePlaySave.IsReviving = true;
            gameObject.SetActive(false);
            SceneLoader.LoadScene("Scenes/Play");
        }
        else
        {
            ResetGameState();
            settingMenu.SetActive(true);
            gameObject.SetActive(false);
            // Restores the time scale, which Continue set to 0 before showing the video.
            Time.timeScale = 1.0f;
        }
    }

    public void ResetGameState()
    {
        
        GamePlaySave.Clear();
    }

    public void Continue()
    {
        // If no video is loaded, the tap does nothing and the countdown keeps running.
        if(Singleton<Admob>.Instance.IsVideoLoaded)
        {
            Time.timeScale = 0.0f;
            Singleton<Admob>.Instance.ShowVideo();
        }
        
    }

    void OnVideoCompleted(object obj, RewardEvent rewardEvent)
    {
        Debug.Log("OnVideoCompleted");
        rewarded = rewardEvent.IsRewarded;
        viewed = true;
    }

    void OnVideoClosed(object obj, EventArgs eventArgs)
    {
        Debug.Log("OnVideoClosed");
        StartCoroutine(OnViewed());
    }

    // Admob raises the reward a frame after it comes, so the close waits a frame for it.
    IEnumerator OnViewed()
    {
        yield return null;
        viewed = true;
    }
}
