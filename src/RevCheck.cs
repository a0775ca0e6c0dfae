using UnityEngine;

/// <summary>
/// Forwards trigger enter/exit on this child collider to the parent as RevOn/RevOff.
/// </summary>
public class RevCheck : MonoBehaviour {
	
	
	private GameObject playerTop;
	// Use this for initialization
	void Start () {
		playerTop = gameObject.transform.parent.gameObject;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnTriggerEnter2D (Collider2D col) {
		playerTop.SendMessage ("RevOn");
	}

	void OnTriggerExit2D (Collider2D col) {
		playerTop.SendMessage ("RevOff");
	}
}
