/*
 * Shows the gold effect for five seconds after each EffSet call; a new call during that time
 * restarts the five seconds.
 */
using UnityEngine;

public class snoboEffCtrl : MonoBehaviour {

	public _2dxFX_GoldFX goldfx;

	private float PutTime = 0.0f;
	private float PutTimeMax = 5.0f;

	private void Start()
	{
		goldfx.enabled = false;
	}


	private void Update()
	{
		if(goldfx.enabled){
			PutTime-=Time.deltaTime;
			if(PutTime <= 0){
				goldfx.enabled = false;
			}
		}
	}
	
	public void EffSet(){
	
		Debug.Log("SNOBO EFF SET");
		PutTime = PutTimeMax;
		goldfx.enabled = true;
	
	}

}
