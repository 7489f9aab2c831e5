/*
 * A first-round hint: a hand loops toward a target. When PlayControl calls Done after the first
 * shot, the hand is removed, a warning about tiles reaching the ground is shown for three seconds,
 * and the hint destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    [SerializeField]
    private GameObject hand;
    [SerializeField]
    private GameObject handtarget;
    [SerializeField]
    private Text text;
    // Use this for initialization
    void Start()
    {
        // The hand moves to the target in 2 seconds, then jumps back and repeats.
        iTween.MoveTo(hand, iTween.Hash("position", handtarget.transform.position, "time", 2.0f, "looptype", iTween.LoopType.loop));
    }

    public void Done()
    {
        StartCoroutine(OnDone());
    }

    IEnumerator OnDone()
    {
        Destroy(hand);
        text.text = "When a tile touches the ground,\nYou lose";

        yield return new WaitForSeconds(3);
        Destroy(gameObject);
    }
}
