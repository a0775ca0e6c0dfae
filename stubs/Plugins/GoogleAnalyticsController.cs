// Stands in for the Google Analytics plugin (no analytics service here): logs each screen and keeps the last.
using UnityEngine;

public class GoogleAnalyticsController : MonoBehaviour
{
	private static GoogleAnalyticsController self;
	public string lastScreen;

	// The scene's one, else one made on first use; kept across scene loads.
	public static GoogleAnalyticsController instance {
		get {
			if (self == null) {
				self = new GameObject("GoogleAnalyticsController").AddComponent<GoogleAnalyticsController>();
			}
			return self;
		}
	}

	void Awake()
	{
		self = this;
		DontDestroyOnLoad(gameObject);
	}

	public void SendScreen(string title)
	{
		lastScreen = title;
		Debug.Log("Analytics screen: " + title);
	}
}
