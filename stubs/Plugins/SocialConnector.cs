// Stands in for the SocialConnector store asset (no sharing service here): prints what would be shared.
using UnityEngine;

public class SocialConnector
{
	public static void Share(string text, string url, string imagePath)
	{
		Debug.Log("Share: " + text + " " + url + " " + imagePath);
	}
}
