/*
 * A coin that, while the controller's magnet flag is on and some camera renders it, moves toward a
 * point just above the player once within distance. It destroys itself after falling more than 100
 * units behind the player. If the player or a Yukine-tagged object touches it during play or
 * pause, it is counted by the prefix of its object name and removed.
 */
using UnityEngine;

public class rMagnetCoin : MonoBehaviour {
	
	public float coinSpeed = 3.0f;
	public float distance = 5.0f;
	public GameObject player;

	//ゲームシステムコントローラ参照用
	public GameSystemController gsCtrl;

	/// <summary>
	/// Pull speed in units per second; at 60 fps each step is about 0.67.
	/// </summary>
	private float speed = 40;
	private float ctimer;
	/// <summary>
	/// Updated by Unity's visibility callbacks; the editor scene view also counts as a camera.
	/// </summary>
	private bool isVisible;
	public float mpos;

	private void Awake()
	{
		gsCtrl = GameObject.Find("GameSystemController").GetComponent<GameSystemController>();
	}
	
	private void OnBecameVisible() {
		isVisible = true;

	}
	
	
	private void OnBecameInvisible() {
		isVisible = false;
	}


	// Use this for initialization
	private void Start () {
		player = GameObject.FindWithTag("Player");
		ctimer = 0.0f;
	}
	
	// Update is called once per frame
	private void Update () {

		if( gsCtrl.isMagnet && isVisible ) StartMagnetCoin();

		playerDistCheck();
	}
	
	public void StartMagnetCoin () {
		if (!player) return;

		Vector2 p1 = gameObject.transform.position;
		// The coin is pulled toward a point 1 unit above the player's pivot.
		Vector2 spos = new Vector2(player.transform.position.x,player.transform.position.y+1f);

		// Beyond distance the coin stays where it is, even while the magnet is on.
		if(Vector2.Distance(spos, p1) < distance){  
			float step = speed * Time.deltaTime;
			gameObject.transform.position = Vector3.MoveTowards(transform.position, spos, step);
			
		}
	}

	private void playerDistCheck()
	{
		if (!player) return;
		mpos = gameObject.transform.position.x - player.transform.position.x;

		// Negative mpos means the coin is behind the player. Removing coins only past -100 keeps
		// ones just passed alive.
		if(mpos < -100) Destroy(this.gameObject);
	}

	private void OnCollisionEnter2D( Collision2D other)
	{

		// In any other state the touch is ignored and the coin remains.
		if(!GameStateCheck()) return;

		if (other.gameObject.tag == "Player" || other.gameObject.tag == "Yukine" ) {
			SoundManager.Instance.PlaySE(SOUNDNUMBER.COIN);

			// The type comes from the start of the object name (mapCreate's copies are named
			// "coinb(Clone)"); any name other than coinb or coins counts as gold.
			if( this.gameObject.name.StartsWith("coinb") ) gsCtrl.CoinC++;
			else if( this.gameObject.name.StartsWith("coins") ) gsCtrl.CoinS++;
			else gsCtrl.CoinG++;

			gsCtrl.Coin++;
			Destroy (this.gameObject);
		}
	}
	

	private void OnTriggerEnter2D(Collider2D other) {

		if(!GameStateCheck()) return;

		if (other.gameObject.tag == "Player" || other.gameObject.tag == "Yukine" ) {
			SoundManager.Instance.PlaySE(SOUNDNUMBER.COIN);

			if( this.gameObject.name.StartsWith("coinb") ) gsCtrl.CoinC++;
			else if( this.gameObject.name.StartsWith("coins") ) gsCtrl.CoinS++;
			else gsCtrl.CoinG++;

			gsCtrl.Coin++;
			Destroy (this.gameObject);
		}
	}

	private bool GameStateCheck()
	{
		if(gsCtrl.state == GameSystemController.State.PLAYING)
		{
			return true;
		}
		if(gsCtrl.state == GameSystemController.State.PAUSE)
		{
			return true;
		}
		if(gsCtrl.state == GameSystemController.State.PAUSE_CANCEL)
		{
			return true;
		}

		return false;
	}

}
