using UnityEngine;
using UnityEngine.UI;

public class ResultScore : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Written by PlayControl at game over; 0 if no game has ended.
        GetComponent<Text>().text = PlayerPrefs.GetInt("ResultScore", 0).ToString();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
