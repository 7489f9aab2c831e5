/*
 * A shot ball. Shoot records the height the ball leaves from and starts a coroutine that waits out
 * delay, sets the velocity, then waits hideCountTime more and hides the count label. When the ball
 * falls into the WallBot trigger, it stops, snaps back to that height and reports through onStand.
 * Joint tweens it onto another ball and keeps IsJoining true until the tween ends.
 * DrawMovementLine and ClearMovementLine show and hide the aim line.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Ball : MonoBehaviour
{
    [SerializeField]
    private Text textCount;
    [SerializeField]
    private GameObject movementLine;
    /// <summary>
    /// Called with no null check when the ball lands, so it must be set before any shot reaches the
    /// floor.
    /// </summary>
    public Action<Ball> onStand;
    Rigidbody2D body;
    /// <summary>
    /// Set by Shoot from the current y, so the landing spot keeps the launch height even though the
    /// ball sinks into the trigger.
    /// </summary>
    float standY;

    public bool IsMoving { get; private set; }
    public bool IsJoining { get; private set; }

    void Awake()
    {
        body = GetComponent<Rigidbody2D>();
    }

    // Leaves after delay; its count hides hideCountTime later, as the next ball leaves.
    public void Shoot(Vector2 velocity, float delay, float hideCountTime)
    {
        IsMoving = true;
        standY = transform.position.y;
        ClearMovementLine();
        StartCoroutine(OnShoot(velocity, delay, hideCountTime));
    }

    IEnumerator OnShoot(Vector2 velocity, float delay, float hideCountTime)
    {
        // The velocity stays as it is until delay passes, so balls shot together leave one after
        // another.
        yield return new WaitForSeconds(delay);
        body.velocity = velocity;
        yield return new WaitForSeconds(hideCountTime);
        textCount.gameObject.SetActive(false);
    }

    // On its way down it stops on the floor, at the height it left from.
    void OnTriggerEnter2D(Collider2D collision)
    {
        // The velocity.y test means only a downward pass stops the ball, and IsMoving keeps a
        // resting ball from landing twice.
        if (collision.tag == "WallBot" && IsMoving && body.velocity.y < 0)
        {
            body.velocity = Vector2.zero;
            // Only y is reset: the ball stands where it fell along x.
            transform.position = new Vector3(transform.position.x, standY, transform.position.z);
            IsMoving = false;
            onStand(this);
        }
    }

    public void Joint(Ball ball)
    {
        IsJoining = true;
        // iTween calls OnJointed by name on this object when the 0.2 s move ends, so renaming that
        // method leaves IsJoining stuck at true.
        iTween.MoveTo(gameObject, iTween.Hash("position", ball.transform.position, "time", 0.2f, "oncomplete", "OnJointed"));
    }

    void OnJointed()
    {
        IsJoining = false;
    }

    public void Ignore(Ball ball)
    {
        Physics2D.IgnoreCollision(GetComponent<Collider2D>(), ball.GetComponent<Collider2D>());
    }

    public void SetBallCount(bool show, int count)
    {
        textCount.gameObject.SetActive(show);
        textCount.text = "x" + count;
    }

    public void DrawMovementLine(Vector2 velocity, float magnitude)
    {
        movementLine.SetActive(true);
        // Turns the line to the shot's angle in degrees, so a velocity of (0, 1) gives 90 and (1,
        // 1) gives 45.
        movementLine.transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg);
        // The length comes only from the x scale.
        movementLine.transform.localScale = new Vector3(magnitude, 1, 1);
    }

    public void ClearMovementLine()
    {
        movementLine.SetActive(false);
    }
}
