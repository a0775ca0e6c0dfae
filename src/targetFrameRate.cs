using UnityEngine;

public class targetFrameRate : MonoBehaviour
{
	private void Awake () {
		#if !UNITY_2017
		Application.targetFrameRate = 60;
		#endif
	}
}
