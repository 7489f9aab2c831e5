/*
 * Pauses the game while the menu is open by saving the time scale and setting it to zero, then
 * restores it one frame after closing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class PauseMenu:MonoBehaviour
{
	float timeScale;
	
	public void Open()
	{
		gameObject.SetActive(true);
		timeScale=Time.timeScale;
		Time.timeScale=0;
	}

	public void Restart()
	{
		GamePlaySave.Clear();
	}

	public void Close()
	{
		StartCoroutine(OnClose());
	}
	
	IEnumerator OnClose()
	{
		yield return null;
		gameObject.SetActive(false);
		Time.timeScale=timeScale;
	}
}
