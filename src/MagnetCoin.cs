/*
 * Pulls a visible coin toward a point one unit above the player while the game's magnet flag is
 * on, and counts it when the player touches it. A collision or a trigger pickup adds to Coin and
 * to one per-type counter chosen by the object's name, but only while playing or paused.
 */
using UnityEngine;

public class MagnetCoin : MonoBehaviour
{
	public GameObject player;
	public float coinSpeed = 3f;
	public float distance = 5f;
	private float speed = 40f;
	public GameSystemController gsCtrl;
	private float ctimer;
	private bool isVisible;

	void Awake ()
	{

	}

	void OnBecameVisible ()
	{
		this.isVisible = true;
	}
	
	void OnBecameInvisible ()
	{
		this.isVisible = false;
	}

	//初期化
	void Start ()
	{
		this.ctimer = 0;
	}

	// Update is called once per frame
	void Update ()
	{
		// isVisible follows the renderer's visibility callbacks, so off-screen coins are not
		// pulled.
		if (gsCtrl.isMagnet && this.isVisible) {
			this.StartMagnetCoin ();
		}
	}

	//コインを吸い寄せて取得する
	public void StartMagnetCoin ()
	{
		if (!player) {
			return;	
		}
		var vec2 = new Vector2 (this.gameObject.transform.position.x, this.gameObject.transform.position.y);
		var vec3 = new Vector2 (player.transform.position.x, player.transform.position.y + 1.0f);
		// Only coins within distance units move, at up to speed units per second; at 60 fps a step
		// is 40 / 60, about 0.67 units.
		if (Vector2.Distance (vec3, vec2) < this.distance) {
			float step = speed * Time.deltaTime;
			this.gameObject.transform.position = Vector3.MoveTowards (transform.position, vec3, step);
		}
	}

	//プレイヤーがコインを取得したときの更新関数
	void OnCollisionEnter2D (Collision2D other)
	{
		if (!this.GameStateCheck ()) {
			return;
		}
		if (other.gameObject.tag == "Player" || other.gameObject.tag == "Yukine") {
			SoundManager.Instance.PlaySE (SOUNDNUMBER.COIN);
			// Names coinb and coins pick their own counters; every other name counts toward CoinG.
			if (this.gameObject.name == "coinb") {
				gsCtrl.CoinC++;
			} else if (this.gameObject.name == "coins") {
				gsCtrl.CoinS++;
			} else {
				gsCtrl.CoinG++;
			}
			gsCtrl.Coin ++;
			Destroy (this.gameObject);
		}
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		if (!this.GameStateCheck ()) {
			return;
		}
		if (other.gameObject.tag == "Player" || other.gameObject.tag == "Yukine") {
			SoundManager.Instance.PlaySE (SOUNDNUMBER.COIN);
			if (this.gameObject.name == "coinb") {
				gsCtrl.CoinC++;
			} else if (this.gameObject.name == "coins") {
				gsCtrl.CoinS++;
			} else {
				gsCtrl.CoinG++;
			}
			gsCtrl.Coin ++;
			Destroy (this.gameObject);
		}
	}

	private bool GameStateCheck ()
	{
		// PLAYING, PAUSE and PAUSE_CANCEL allow pickup; any other state ignores contact.
		if (gsCtrl.state == GameSystemController.State.PLAYING) {
			return true;
		} else if (gsCtrl.state == GameSystemController.State.PAUSE) {
			return true;
		} else if(gsCtrl.state == GameSystemController.State.PAUSE_CANCEL){
			return true;
		}
		return false;
	}
}
