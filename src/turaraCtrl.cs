/*
 * An icicle that waits until the player is within ON_DIST horizontally. It then plays a sound,
 * starts its swing animation and hands itself to physics to fall. It destroys itself after leaving
 * a Groundt trigger while falling. On touching the player, it spawns a particle object, shakes the
 * camera, sends HitAnimSet to the player and destroys itself.
 */
using UnityEngine;

public class turaraCtrl : MonoBehaviour {
	public Animator tuanm;
	public GameObject player;
	public float ON_DIST;
	public GameObject turaraPar;

	private camVib camvibOBJ;

	private float dist;

	private turaraSW tsw;

	private bool ground_flg;

	private enum turaraSW{
		Init,Loop,Move,Wait,End
	}

	// Use this for initialization
	private void Start () {
		player = GameObject.FindWithTag("Player");
		camvibOBJ = GameObject.Find("YureCam").GetComponent<camVib>();

		tsw = turaraSW.Init;
		ground_flg = false;
	}
	
	// Update is called once per frame
	private void Update () {
	
		switch( tsw )
		{
			case turaraSW.Init:
			// Init lasts exactly one frame before the player checks begin.
			tsw = turaraSW.Loop;
			break;

			case turaraSW.Loop:
			
			if( PlayerPosChk() ) {
				SoundManager.Instance.PlaySE(SOUNDNUMBER.TURARA);
				tuanm.SetBool("SWING",true);
				tsw = turaraSW.Move;
				this.GetComponent<Rigidbody2D>().isKinematic=false;
			}

			break;

			case turaraSW.Move:

			// ground_flg can be set before the drop, and is acted on only from this state onward.
			if( ground_flg ) Destroy(this.gameObject);

			break;

			case turaraSW.Wait:
			break;
		}


	}

	private bool PlayerPosChk()
	{
		// Both points use the player's y, so only the horizontal gap counts. For example, icicle x
		// 10, player x 7 and ON_DIST 5 triggers the drop.
		Vector2 p1 = new Vector2(transform.position.x , player.transform.position.y );
		Vector2 p2 = new Vector2(player.transform.position.x , player.transform.position.y);
		dist = Vector2.Distance( p2, p1);
		if( dist < ON_DIST ) return true;
		else return false;

	}

	void OnTriggerExit2D (Collider2D coll) {

		if (coll.gameObject.CompareTag("Groundt") ) ground_flg = true;
	}



	private void OnTriggerEnter2D(Collider2D other) {

		if(other.gameObject.tag == "Player"){
			SoundManager.Instance.PlaySE(SOUNDNUMBER.YUKIHIT);
			float posx = transform.position.x;
			float posy = transform.position.y;

			GameObject explose = Instantiate (turaraPar, new Vector3 (posx,posy+1,-11),Quaternion.identity) as GameObject;
			explose.transform.eulerAngles = new Vector3(307,264,2);
			camvibOBJ.vibOn();
			other.gameObject.SendMessage("HitAnimSet");
			Destroy(this.gameObject);
			
		}
		
	}

}
