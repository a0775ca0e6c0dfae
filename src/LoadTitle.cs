/*
 * Returns to the TopMenu scene on click, starting the Fade object's fade-out if one exists and
 * loading the scene half a second later.
 */
using UnityEngine;
using UnityEngine.UI; 

public class LoadTitle : MonoBehaviour
{
	public FadeCtrl fadeCtrl;

	void Awake ()
	{
		if (GameObject.Find ("Fade") != null) {
			fadeCtrl = GameObject.Find ("Fade").GetComponent<FadeCtrl> ();
		}
	}

	public void OnClick ()
	{
		if (fadeCtrl != null) {
			fadeCtrl.fadeOut ();
		}
		Invoke ("LoadTitleScene", 0.5f);
	}

	public void LoadTitleScene ()
	{
		GoogleAnalyticsController.instance.SendScreen ("TopMenu");
		Application.LoadLevel ("TopMenu");
	}
}
