/*
 * Builds a message text under parent with an OK button that destroys the whole popup when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupOK : MonoBehaviour
{
    public static void Show(string message, Transform parent)
    {
        GameObject popup = new GameObject("PopupOK");
        popup.transform.SetParent(parent, false);
        popup.AddComponent<Text>().text = message;

        GameObject ok = new GameObject("OK");
        ok.transform.SetParent(popup.transform, false);
        ok.AddComponent<Text>().text = "OK";
        // The listener closes over popup, so OK removes the message and the button together.
        ok.AddComponent<Button>().onClick.AddListener(() => Destroy(popup));
    }
}
