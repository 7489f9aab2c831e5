using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class RateGame:MonoBehaviour
{
	public void Rate()
	{
		// Builds the store page link from the running app's package identifier, so the same button
		// works for any build id.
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
