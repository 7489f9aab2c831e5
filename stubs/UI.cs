// Stand-in for Unity's UI (UnityEngine.UI): texts, images and buttons as the game and the host use them.
using System;

namespace UnityEngine.UI;

public class Text : Component
{
    public string text = "";
}

public class Image : Component
{
    public Color color = Color.white;
    public Sprite sprite;
    public float fillAmount = 1;
}

public class Button : Component
{
    public ButtonClickedEvent onClick = new ButtonClickedEvent();

    public class ButtonClickedEvent
    {
        Action listeners;
        public void AddListener(Action call) { listeners += call; }
        public void Invoke() { listeners?.Invoke(); }
    }
}
