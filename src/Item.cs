using UnityEngine;
using SimpleJSON;

/// <summary>
/// A piece of the board: it stands in a column and moves down a row a turn from PosStart, row 0.
/// </summary>
public class Item : MonoBehaviour
{
    public delegate void ActionCompleted(Item item);

    public int col;
    public float distance;
    public Vector3 PosStart;
    public ActionCompleted onMoveDownCompleted;
    public ActionCompleted onBoom;
    public ActionCompleted onCollideWallBot;
    int row;
    bool isMovingDown;

    public bool IsRevive { get; private set; }

    public void SetRow(int row)
    {
        this.row = row;
        transform.position = PosStart + Vector3.down * distance * row;
    }

    public void MoveDown()
    {
        ++row;
        isMovingDown = true;
        iTween.MoveTo(gameObject, iTween.Hash("position", PosStart + Vector3.down * distance * row, "time", 0.3f, "oncomplete", "OnMoveDownCompleted"));
    }

    void OnMoveDownCompleted()
    {
        isMovingDown = false;
        onMoveDownCompleted(this);
    }

    public void Boom()
    {
        // One that goes on its way down still ends its move, so the board is not left waiting.
        if (isMovingDown)
        {
            OnMoveDownCompleted();
        }
        onBoom(this);
        Destroy(gameObject);
    }

    // A revived item ends no game: it is on the game-over board that the revive clears.
    public void Revive()
    {
        IsRevive = true;
    }

    public void StopAll()
    {
        iTween.Stop(gameObject);
    }

    public virtual JSONObject ToJson()
    {
        JSONObject json = new JSONObject();
        json["row"] = row;
        json["col"] = col;
        return json;
    }

    protected virtual void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "WallBot" && !IsRevive)
        {
            onCollideWallBot(this);
        }
    }
}
