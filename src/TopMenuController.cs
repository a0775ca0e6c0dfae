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

	public void ShowFooter () {
		footer.SetActive (true);
	}

	public void CloseTop () {
		top.SetActive (false);
	}
}
