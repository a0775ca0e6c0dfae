/*
 * A snowball that stays kinematic until the player is within horizontal distance, then is released
 * to physics. Once it has spent over a second in total at speeds of 0.01 or less, it spawns a
 * particle object and destroys itself. FixedUpdate records the speed that the state machine in
 * Update reads.
 */
using UnityEngine;

public class yukiDamaCtrl : MonoBehaviour {

	public float distance = 5.0f;
	private GameObject player;
	public GameObject darumaPar;
	private Rigidbody2D r2d;

	private float tamaSpd;
	/// <summary>
	/// 0 waits for the player; 10 means released and rolling.
	/// </summary>
	private int tamaSW;
	private float tamaStop;


	// Use this for initialization
	private void Start () {
		//プレイヤーを見つける
		player = GameObject.FindWithTag("Player");

		r2d = gameObject.GetComponent<Rigidbody2D>();
		r2d.isKinematic = true;
		tamaSW = 0;
		tamaStop = 0.0f;
	}
	
	// Update is called once per frame
	private void Update () {
		StartYukidama();
	}
	
	public void StartYukidama () {
		if (!player) return;

		switch( tamaSW )
		{
		case 0:
			Vector2 p1 = gameObject.transform.position;
			// p2 takes the player's y, so the check measures horizontal distance only.
			Vector2 p2 = new Vector2(p1.x,player.transform.position.y);
			Vector2 spos = player.transform.position;

			// 二点間距離の足して距離判定
			if(Vector2.Distance(spos, p2) < distance){  
				r2d.isKinematic = false;
				tamaSW = 10;
			}

			break;

		case 10:

			// Time at near-zero speed accumulates here, and more than 1 s of it ends the snowball.
			if(tamaSpd<=0.01f) tamaStop+=Time.deltaTime;
			if(tamaStop>1.0f) {



				float posx = transform.position.x;
				float posy = transform.position.y;
				GameObject explose = Instantiate (darumaPar, new Vector3 (posx,posy+1,-11),Quaternion.identity) as GameObject;
				explose.transform.eulerAngles = new Vector3(307,264,2);

				Destroy(this.gameObject);
			}

			break;
		}
	}

	private void FixedUpdate(){

		// 球が止まるまでスイッチを切らない

		this.tamaSpd = r2d.velocity.magnitude;
	}
}
