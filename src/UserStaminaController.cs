using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Asks the server for the user's stamina through the HttpConnector beside it and shows it.
/// </summary>
public class UserStaminaController : MonoBehaviour {

	public static UserStaminaController instance;
	public Text staminaText;

	void Awake () {
		instance = this;
	}

	// The uid is the stored user_id less its last 10 characters; shorter ids ask nothing.
	public void GetStamina () {
		string id = PlayerPrefs.GetString ("user_id", string.Empty);
		if (id.Length >= 11) {
			StartCoroutine (ShowStamina (id.Remove (id.Length - 10)));
		}
	}

	private IEnumerator ShowStamina (string uid) {
		HttpConnector http = GetComponent<HttpConnector> ();
		StartCoroutine (http.getUserStamina (uid));
		while (http.state == HttpConnector.State.CONNECTING) yield return null;
		if (http.state == HttpConnector.State.OK) {
			staminaText.text = http.getJsonParam (http.getResponse (), "befor_stamina");
		}
	}
}
