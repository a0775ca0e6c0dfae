using UnityEngine;

public class triCheck : MonoBehaviour {

	public bool colFlg;
	public float colTime;
	private float stayTime;	// the physics step whose stay was counted
	
	public GameObject gameobjTop;
	private PlayerCtrlNew PCNew;


	private void Start()
	{
		colFlg = false;
		colTime = 0.0f;
		PCNew = this.gameObject.GetComponent<PlayerCtrlNew>();
	}

	private void OnTriggerEnter2D(Collider2D col2d)
	{
		// Only the latest trigger entered decides colFlg, and every entry resets the timer.
		if( col2d.CompareTag("terrainTag")) colFlg = true;
		else colFlg = false;

		colTime = 0.0f;


		if( col2d.CompareTag("CheckPointTag")){
			SoundManager.Instance.PlaySE(SOUNDNUMBER.CHECKPOINT);
			Vector3 pos = col2d.transform.position + new Vector3( 1.5f,1f,0.0f );
			PCNew.ReStartPosSet(pos);
		}

		if( col2d.CompareTag("GoalTag") ) PCNew.GoalSet();

		if( col2d.CompareTag("Groundt") )
		{
			Debug.Log( " dead zone  !!" );
			PCNew.PlayerReStart();
		}

	}

	private void OnTriggerStay2D(Collider2D col2d)
	{


		if( PCNew.GetGoalFlg() ) return;


		// Staying in terrainTag contact for over 2 seconds restarts the player; this check is
		// skipped once the goal is reached. The time is counted once a physics step, however many
		// triggers the player overlaps.
		if( colFlg && stayTime != Time.fixedTime )
		{
			stayTime = Time.fixedTime;
			colTime += Time.deltaTime;
			if( colTime > 2.0f )
			{
				colFlg = false;
				// やられた
				Debug.Log( " player dead !!" );
				PCNew.PlayerReStart();
			}
		}
	}
}
