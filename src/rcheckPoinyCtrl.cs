/*
 * Reports checkpoint chknum to the controller the first time the player enters this trigger; later
 * entries do nothing.
 */
using UnityEngine;

public class rcheckPoinyCtrl : MonoBehaviour {

	//ゲームシステムコントローラ参照用
	private GameSystemController gsCtrl;

	public int chknum;
	private bool isCHKPT = false;

	private void Start()
	{
		gsCtrl = GameObject.Find("GameSystemController").GetComponent<GameSystemController>();
		isCHKPT = false;

		// A chknum outside 0–3 falls back to 0.
		if( 0 > chknum || 4 <= chknum ) chknum = 0;

	}

	private void OnTriggerEnter2D(Collider2D coll)
	{
		if( coll.gameObject.CompareTag("Player" ) )
		{
			if( !isCHKPT )
			{
				gsCtrl.checkPointSet( chknum );
				isCHKPT = true;
			}
		}

	}

}
