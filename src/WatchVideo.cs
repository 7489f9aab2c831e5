/*
 * A rewarded-video button that grants valueReward balls. Ad callbacks only set the watched and
 * rewarded flags, and Update hides the waiting spinner and credits balls once per reward. If no
 * video is loaded, Watch marks the attempt as finished without a reward.
 */
using UnityEngine;
using UnityEngine.UI;

public class WatchVideo : MonoBehaviour
{
    [SerializeField]
    int valueReward;
    [SerializeField]
    Text valueTxt;
    [SerializeField]
    Waiting waiting;
    bool watched;
    bool rewarded;

    void OnValidate()
    {
        // Editor-only label refresh, such as "+50".
        valueTxt.text = string.Format("+{0}", valueReward);
    }

    void Start()
    {
        Singleton<Admob>.Instance.OnVideoCompleted += OnVideoCompleted;
        Singleton<Admob>.Instance.OnVideoClose += OnVideoClosed;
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

    // Update is called once per frame
    void Update()
    {
        if (watched)
        {
            watched = false;
            waiting.gameObject.SetActive(false);
            if (rewarded)
            {
                // rewarded is cleared here, so the reward is granted once even if the close
                // callback sets watched again later.
                rewarded = false;
                SaveGame.Ball += valueReward;
            }
        }
    }

    public void Watch()
    {
        var admob = Singleton<Admob>.Instance;
        if (admob.IsVideoLoaded)
            Singleton<Admob>.Instance.ShowVideo();
        else
        {
            // Hides the spinner on the next frame without a reward.
            watched = true;
            rewarded = false;
        }
    }

    void OnVideoCompleted(object obj, RewardEvent rewardEvent)
    {
        watched = true;
        rewarded = true;
    }

    void OnVideoClosed(object obj, System.EventArgs eventArgs)
    {
        watched = true;
    }
}
