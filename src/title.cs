/*
 * Loads scene sc1 whenever StageStart is called.
 */
using UnityEngine;

public class title : MonoBehaviour {

	public void StageStart()
	{
		Debug.Log ("Stage Start ****");
		Application.LoadLevel("sc1");

	}

}
