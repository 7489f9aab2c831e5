/*
 * Defines items that react to a ball entering their trigger. OnceTimeItem raises onActive only on
 * the first ball contact but calls OnTouchBall on every contact. Navigator spins continuously and
 * tags its JSON type.
 */
using UnityEngine;
using SimpleJSON;

public class Navigator: OnceTimeItem
{
	public override JSONObject ToJson()
	{
		JSONObject json = base.ToJson();
		json["type"] = "Navigator";
		return json;
	}
	
	void Start()
	{
		iTween.RotateBy(gameObject, iTween.Hash("z", -1f, "time", 2f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
	}

	protected override void OnTouchBall(Ball ball)
	{
		
	}
}

public class OnceTimeItem: BoomItem
{
	public Item.ActionCompleted onActive;
	bool isActivated = false;
	
	protected virtual void OnTouchBall(Ball ball)
	{
		
	}
	
	protected override void OnTriggerEnter2D(Collider2D collision)
	{
		// The base trigger handling runs before the ball check.
		base.OnTriggerEnter2D(collision);
		
		switch (collision.tag)
		{
			case "Ball":
				if(!isActivated)
				{
					isActivated=true;
					
					if (onActive != null)
					{
						onActive(this);
					}
				}
				
				OnTouchBall(collision.gameObject.GetComponent<Ball>());
				break;
		}
	}
}
