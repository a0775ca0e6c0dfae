/*
 * Turns this object into a coin with an effect once it is inside the camera's horizontal view
 * while the game's magic flag is on. On the first frame both hold, it spawns the effect prefab and
 * a copy of coin4pDummy at its position, then destroys itself; chgSw stops a repeat before the
 * destroy takes effect.
 */
using UnityEngine;

public class OutOfScrChk : MonoBehaviour {
	public bool posInScr;
	private Camera cam;
	private float XMargin = 0.05f;
	public bool chgSw;
	private GameObject coinObj;
	public GameObject effObj;
	private GameSystemController gsCtrl;
	// Use this for initialization
	void Start ()
	{
		posInScr = false;
		cam = Camera.main;
		coinObj = GameObject.Find ("coin4pDummy");
		gsCtrl = GameObject.Find ("GameSystemController").GetComponent<GameSystemController> ();
		chgSw = false;
	}
		
	// Update is called once per frame
	void Update ()
	{
		if (ScrCheck ()) {
			posInScr = true;
		} else {
			posInScr = false;
		}
		if (posInScr) {
			if (gsCtrl.isMagic) {
				if (!chgSw) {
					chgSw = true;
					effInstant (this.gameObject.transform);
					coinInstant (this.gameObject.transform);
					Destroy (this.gameObject);
				}
			}
		}
	}
	

	private bool ScrCheck ()
	{
		Vector3 vec = cam.WorldToViewportPoint (transform.position);
		vec.z = transform.position.z;
		// Only viewport x counts: it must be above 0 and below 0.95, so the rightmost 5% of the
		// screen still reads as off screen.
		if ((vec.x <= 0) || (vec.x >= 1 - XMargin)) {
			return false;		
		} else {
			return true;		
		}
	}

	private void coinInstant (Transform parent)
	{
		GameObject coin = GameObject.Instantiate (coinObj) as GameObject;
		if (parent != null) {
			//最終的に座標系を調整して、位置が求まる
			coin.transform.localPosition = new Vector3 (parent.position.x, parent.position.y, -1);
			// The coin sits at z -1, in front of the effect at z 0, shifted half a unit left and
			// up from this object.
			coin.transform.localPosition += new Vector3 (-0.5f, 0.5f, 0.0f);
		} else {
			coin.transform.localPosition = Vector3.zero;
		}
		coin.transform.localRotation = Quaternion.identity;
		coin.transform.localScale = Vector3.one;
		print ("coin inst");	
	}

	private void effInstant (Transform parent)
	{
		GameObject obj = GameObject.Instantiate (effObj) as GameObject;
		if (parent != null) {
			//最終的に座標系を調整して、位置が求まる
			obj.transform.localPosition = new Vector3 (parent.position.x, parent.position.y, 0);
		} else {
			obj.transform.localPosition = Vector3.zero;
		}
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		print ("eff inst");	
	}
}
