using UnityEngine;

/// <summary>
/// Camera shake: vibOn shakes the local position for VIB_TIME seconds, then puts it back.
/// </summary>
public class camVib : MonoBehaviour {

	private const float VIB_TIME = 0.3f;
	private const float VIB_SIZE = 0.2f;
	private float vibTime;
	private Vector3 basePos;

	// A hit during a shake restarts the time around the same resting position.
	public void vibOn () {
		if (vibTime <= 0f) basePos = transform.localPosition;
		vibTime = VIB_TIME;
	}

	private void Update () {
		if (vibTime <= 0f) return;
		vibTime -= Time.deltaTime;
		if (vibTime > 0f) {
			transform.localPosition = basePos + new Vector3 (Random.Range (-VIB_SIZE, VIB_SIZE), Random.Range (-VIB_SIZE, VIB_SIZE), 0f);
		} else {
			transform.localPosition = basePos;
		}
	}
}
