/*
 * Tracks the player's trigger contacts: checkpoints move the restart position, the goal and the
 * dead zone call into PlayerRand, and staying on terrain for more than two seconds restarts the
 * player.
 */
using UnityEngine;

public class RtriCheck : MonoBehaviour {
    public bool colFlg;
    public float colTime;
    private float stayTime;	// the physics step whose stay was counted
    public GameObject gameobjTop;

    PlayerRand PRand;

    // Use this for initialization
    void Start () {
		colFlg = false;
		colTime = 0.0f;
		PRand = this.gameObject.GetComponent<PlayerRand> ();
    }

    void OnTriggerEnter2D(Collider2D col2d ){
        if( col2d.CompareTag("terrainTag") ){
            // Any non-terrain trigger clears the flag, and each enter resets the timer, so the
            // two-second count restarts on every new contact.
            colFlg = true;
        }else{
            colFlg = false;
        }
	    this.colTime = 0.0f;

		if (col2d.CompareTag ("CheckPointTag")) {
	        // The restart position is offset 1.5 right and 1.0 up from the checkpoint.
	        Vector3 colPos = col2d.transform.position + new Vector3(1.5f, 1.0f, 0.0f);
	        PRand.ReStartPosSet( colPos );
		}

        if( col2d.CompareTag("GoalTag") ){
            PRand.GoalSet();
        }

        if( col2d.CompareTag("Groundt") ){
            Debug.Log(" dead zone  !!");
            PRand.PlayerReStart();
        }
	
	}

    void OnTriggerStay2D(Collider2D col2d){
        // After the goal, the stay timer stops running.
        if( PRand.GetGoalFlg() == true ){
            return;
        }

        // Counted once a physics step, however many triggers the player overlaps.
        if( colFlg == true && stayTime != Time.fixedTime ){
            stayTime = Time.fixedTime;
            // In physics callbacks deltaTime is the fixed step, so with 0.02 s steps the restart
            // comes after about 100 steps of contact.
            this.colTime += Time.deltaTime;
            if( this.colTime > 2.0f ){
                this.colFlg = false;
                 Debug.Log(" player dead !!");
                 PRand.PlayerReStart();
            }
        }
    }
    
}
