using UnityEngine;

/// <summary>
/// A special item: it goes when it reaches the bottom wall, where only a Block ends the game.
/// </summary>
public class BoomItem : Item
{
    protected override void OnTriggerEnter2D(Collider2D collision)
    {
        base.OnTriggerEnter2D(collision);
        if (collision.tag == "WallBot")
        {
            Boom();
        }
    }
}
