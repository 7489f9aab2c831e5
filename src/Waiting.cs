using UnityEngine;
using UnityEngine.UI;

public class Waiting : MonoBehaviour
{
    [SerializeField]
    Image rotator;
    // Start is called before the first frame update
    void Start()
    {
        // Both tweens ignore time scale, so the spinner still moves while play is paused at time
        // scale 0.
        iTween.RotateBy(rotator.gameObject, iTween.Hash("z", 1f, "time", 1.0f, "easetype",
            iTween.EaseType.linear, "looptype", iTween.LoopType.loop, "ignoretimescale", true));
        // The fill ping-pongs between 0 and 1.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 2.6789f,
            "onupdate", "SetFill", "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong, "ignoretimescale", true));
    }

    void SetFill(float amount)
    {
        rotator.fillAmount = amount;
    }
    // Update is called once per frame
    void Update()
    {

    }
}
