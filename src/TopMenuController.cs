using UnityEngine;

/// <summary>
/// Top menu: its top-menu object and its footer.
/// </summary>
public class TopMenuController : MonoBehaviour {

	public static TopMenuController instance;
	public GameObject top;
	public GameObject footer;

	void Awake () {
		instance = this;
	}

	// A registered user (OnSubmit reloads the menu) sees the footer and the stamina.
	void Start () {
		if (PlayerPrefs.GetString ("user_id", string.Empty) != string.Empty) {
			ShowFooter ();
			UserStaminaController.instance.GetStamina ();
		}
	}

	public void ShowFooter () {
		footer.SetActive (true);
	}

	public void CloseTop () {
		top.SetActive (false);
	}
}
