/*
 * A pickup that reacts when the player touches it, by collision or by trigger. It plays the magnet
 * sound, attaches an effect to the player, broadcasts EffSet through the player's hierarchy, sets
 * the controller's isMagnet flag and destroys itself.
 */
using UnityEngine;

public class magSet : MonoBehaviour {

	private GameSystemController gsCtrl;
	public GameObject eff;

	private void Start () {
		gsCtrl = GameObject.Find("GameSystemController").GetComponent<GameSystemController>();
	}
	
	// Update is called once per frame
	private void Update () {
	}

	private void effInstant(Transform parent)
	{
		GameObject effobj = Instantiate(eff) as GameObject;
		
		if(parent != null) effobj.transform.parent = parent;
		effobj.transform.localPosition = Vector3.zero;
		// The effect sits at zero local offset, so it follows the player while it exists.
		effobj.transform.localRotation = Quaternion.Euler(270f, 0, 0);
		effobj.transform.localScale = Vector3.one;
	}

	private void OnCollisionEnter2D(Collision2D other) {
		if(other.gameObject.tag == "Player"){
			SoundManager.Instance.PlaySE(SOUNDNUMBER.MAGNET);
			effInstant(other.gameObject.transform);
			other.gameObject.BroadcastMessage("EffSet");
			gsCtrl.isMagnet = true;
			Destroy(this.gameObject);
		}	
	}

	private void OnTriggerEnter2D(Collider2D other) {
		if(other.gameObject.tag == "Player"){
			SoundManager.Instance.PlaySE(SOUNDNUMBER.MAGNET);
			effInstant(other.gameObject.transform);
			other.gameObject.BroadcastMessage("EffSet");
			gsCtrl.isMagnet = true;
			Destroy(this.gameObject);
		}
	}
}
