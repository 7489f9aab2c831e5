using UnityEngine;
using UnityEngine.UI;

public class ResultBestScore : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Best score as saved by SaveGame; PlayControl updates it whenever a turn beats it.
        GetComponent<Text>().text = string.Format("BEST {0}", SaveGame.BestScore);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
