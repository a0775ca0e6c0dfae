/*
 * Each frame, places this object 10 ahead of pobj in local x, at pobj's height, with z 50.
 */
using UnityEngine;

public class playerPosCheck : MonoBehaviour {

	public GameObject pobj;

	private void Update()
	{
		Vector3 pos = pobj.transform.localPosition;
		this.gameObject.transform.localPosition = new Vector3(pos.x+10,pos.y,50f);
	}
}
