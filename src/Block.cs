/*
 * A numbered block. Each Ball collision lowers its value by one and updates the label, and it goes
 * once the value reaches zero. Its JSON adds its prefab index and current value.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class Block : Item
{
    [SerializeField]
    private Text textValue;
    public int prefabIndex;
    int value;

    public void SetValue(int value)
    {
        this.value = value;
        textValue.text = value.ToString();
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Ball")
        {
            SetValue(value - 1);
            // A block set to 1 goes on the first hit, and so does one set to 0 or less, since any
            // hit takes it to zero or below.
            if (value <= 0)
            {
                Boom();
            }
        }
    }

    public override JSONObject ToJson()
    {
        JSONObject json = base.ToJson();
        json["type"] = "Block";
        json["index"] = prefabIndex;
        json["Value"] = value;
        return json;
    }
}
