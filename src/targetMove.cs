/*
 * Each frame, moves toward a point (8,4) from the player, with z fixed at -15.
 */
using UnityEngine;

public class targetMove : MonoBehaviour {
	
	private GameObject target;
	private Vector3 tpos;



	private void Start () {
		target =  GameObject.FindWithTag("Player");
	}
	
	// Update is called once per frame
	private void Update () {
		if (target == null) {
			return;
		}
		
		tpos = target.transform.position;
		tpos +=new Vector3(8,4,0);

		// The result lies 93% of the way to tpos, so the object trails only slightly.
		Vector3 pos = Vector3.Lerp (tpos, transform.position, 0.07f);
		
		transform.position = new Vector3(pos.x,pos.y,-15f);
	}
}
