/*
 * Counts frames in which startFlgSet was called since the last Update, and resets the count on any
 * frame without a call. After 180 frames in a row it loads scene sc1.
 */
using UnityEngine;
using UnityEngine.UI;

public class mainCheck : MonoBehaviour {

	private bool startFlg;
	private int startCount;
	public Text tex2;
	public Image imgGS;
	private void Start () {
		startFlg = false;
		startCount = 0;
	}
	
	// Update is called once per frame
	private void Update () {
		if (startFlg == true)
			startCount ++;
		else
			startCount = 0;

		if (startCount >= 180) {
			Debug.Log (" game start");
			Application.LoadLevel("sc1");
			Destroy(this);
		}
		tex2.text = startCount.ToString ();
		// At a count of 90 the fill is 0.5.
		imgGS.fillAmount = (startCount)/ 180f; 
		// The flag is cleared here, so the next frame counts only if startFlgSet is called again
		// first.
		startFlg = false;
	}

	public void startFlgSet()
	{
		startFlg = true;
	}

}
