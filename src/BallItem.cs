using UnityEngine;
using SimpleJSON;

/// <summary>
/// The "+1 ball" ring: the first ball to touch it drops it to the floor, and from there it joins the
/// balls for the next turn.
/// </summary>
public class BallItem : Item
{
    private const float DropSpeed = 1000.0f;
    public ActionCompleted onDrop;
    public ActionCompleted onDropped;
    public ActionCompleted onJoint;
    bool dropped;

    protected override void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Ball" && !dropped)
        {
            dropped = true;
            onDrop(this);
            GetComponent<Rigidbody2D>().velocity = Vector2.down * DropSpeed;
        }
        else if (collision.tag == "WallBot")
        {
            if (dropped)
            {
                GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                onDropped(this);
            }
            else
            {
                Boom();
            }
        }
    }

    public void Joint(Vector3 position)
    {
        iTween.MoveTo(gameObject, iTween.Hash("position", position, "time", 0.3f, "oncomplete", "OnJointed"));
    }

    void OnJointed()
    {
        onJoint(this);
        Boom();
    }

    public override JSONObject ToJson()
    {
        JSONObject json = base.ToJson();
        json["type"] = "BallItem";
        return json;
    }
}
