/*
 * Collects small shared helpers: a store-page opener, a reward event payload, a wait that runs in
 * real time, scene loading that unpauses, stepwise speed-up of Time.timeScale, and input queries
 * that cover both the mouse and the first touch.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SimpleJSON;

public class RateGame:MonoBehaviour
{
	public void Rate()
	{
		// Builds the store link from the running app's identifier.
		Application.OpenURL("https://play.google.com/store/apps/details?id="+Application.identifier);
	}
}

public class Title:MonoBehaviour
{
	void Start()
	{

	}

	void Update()
	{

	}
}

public class BoostUI:MonoBehaviour
{
}

public class RewardEvent:EventArgs
{
	public bool IsRewarded { get; set; }
	public string Type { get; set; }
	public double Amount { get; set; }
	public string Message { get; set; }
}

public static class CoroutineUtilities
{
	// Waits in real time, so it goes on while the game is paused.
	public static IEnumerator WaitForRealTime(float seconds)
	{
		float end=Time.realtimeSinceStartup+seconds;
		while(Time.realtimeSinceStartup<end)
		{
			yield return null;
		}
	}
}

public static class SceneLoader
{
	// The callers load from a paused game, so time runs again in the new scene.
	public static void LoadScene(string scene)
	{
		Time.timeScale=1.0f;
		SceneManager.LoadScene(scene);
	}
}

public static class GameSpeed
{
	const float MaxScale=3.0f;

	// Says whether a further step is left.
	public static bool Faster()
	{
		Time.timeScale+=1.0f;
		// Starting from 1, the first call gives 2 and returns true, and the second gives 3 and
		// returns false; the scale itself is not capped here.
		return Time.timeScale<MaxScale;
	}

	public static void ResetSpeed()
	{
		Time.timeScale=1.0f;
	}
}

public static class TouchControl
{
	public static bool IsMouseDown()
	{
		return Input.GetMouseButtonDown(0);
	}

	public static bool IsMouseHeldDown()
	{
		return Input.GetMouseButton(0);
	}

	public static bool IsMouseUp()
	{
		return Input.GetMouseButtonUp(0);
	}

	public static bool IsTouchBegan()
	{
		return IsTouch(TouchPhase.Began);
	}

	public static bool IsTouchMoved()
	{
		return IsTouch(TouchPhase.Moved);
	}

	public static bool IsTouchEnd()
	{
		return IsTouch(TouchPhase.Ended);
	}

	static bool IsTouch(TouchPhase phase)
	{
		// Only the first touch is checked, and with no touches every phase query returns false.
		return Input.touchCount>0 && Input.touches[0].phase==phase;
	}

	public static Vector2 Position()
	{
		if(Input.touchCount>0)
		{
			return Input.touches[0].position;
		}
		// Without touches the mouse position is used, narrowed to a Vector2 so z is dropped.
		return Input.mousePosition;
	}
}
