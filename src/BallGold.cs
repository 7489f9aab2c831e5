/*
 * A gold coin on the board. The first Ball to touch it marks it collected and calls onCollect,
 * then it rises by distance over 0.3 s, calls onCollected and goes. Reaching WallBot makes it go
 * at once.
 */
using UnityEngine;
using SimpleJSON;

public class BallGold : Item
{
    public ActionCompleted onCollect;
    public ActionCompleted onCollected;
    bool collected;

    protected override void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Ball" && !collected)
        {
            collected = true;
            onCollect(this);
            // OnCollected is found by name by iTween when the rise ends.
            iTween.MoveTo(gameObject, iTween.Hash("position", transform.position + Vector3.up * distance, "time", 0.3f, "oncomplete", "OnCollected"));
        }
        else if (collision.tag == "WallBot")
        {
            Boom();
        }
    }

    void OnCollected()
    {
        onCollected(this);
        Boom();
    }

    public override JSONObject ToJson()
    {
        JSONObject json = base.ToJson();
        json["type"] = "BallGold";
        return json;
    }
}
