/*
 * A pickup that reacts when the player enters its trigger. It plays the item sound, attaches an
 * unrotated effect to the player at zero local offset, sets the controller's isMagic flag and
 * destroys itself.
 */
using UnityEngine;

public class negiSet : MonoBehaviour {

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
		effobj.transform.localRotation = Quaternion.Euler(0, 0, 0);
		effobj.transform.localScale = Vector3.one;
	}

	// Player Magic Enabled
	private void OnTriggerEnter2D(Collider2D other) {
		

		if(other.gameObject.tag == "Player"){
			SoundManager.Instance.PlaySE(SOUNDNUMBER.MITEM);
			effInstant(other.gameObject.transform);
			
			gsCtrl.isMagic = true;
			
			Destroy(this.gameObject);
		}
		
	}

}
