/*
 * Swallows each ball that touches it, storing the ball's velocity, stopping it, moving it to the
 * hole's centre and hiding it. TurnBack shows them all again with their velocities reversed and
 * then destroys the hole. Count gives how many balls it holds.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Holds each ball that touches it until TurnBack lets them all out, back the way they came.
/// </summary>
public class BlackHole : OnceTimeItem
{
    List<Ball> balls = new List<Ball>();
    /// <summary>
    /// Filled in step with balls, so entry i is the velocity of balls[i].
    /// </summary>
    List<Vector2> velocities = new List<Vector2>();

    public int Count
    {
        get { return balls.Count; }
    }

    protected override void OnTouchBall(Ball ball)
    {
        Rigidbody2D body = ball.GetComponent<Rigidbody2D>();
        velocities.Add(body.velocity);
        body.velocity = Vector2.zero;
        ball.transform.position = transform.position;
        ball.gameObject.SetActive(false);
        balls.Add(ball);
    }

    public void TurnBack()
    {
        for (int i = 0; i < balls.Count; ++i)
        {
            balls[i].gameObject.SetActive(true);
            // Reversing sends each ball back the way it came: a ball that entered at (3, -4)
            // leaves at (-3, 4).
            balls[i].GetComponent<Rigidbody2D>().velocity = -velocities[i];
        }
        balls.Clear();
        Boom();
    }

    public override JSONObject ToJson()
    {
        JSONObject json = base.ToJson();
        json["type"] = "BlackHole";
        return json;
    }
}
