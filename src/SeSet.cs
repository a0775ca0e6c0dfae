using UnityEngine;

/// <summary>
/// Button sound of the game UI (beside UIController).
/// </summary>
public class SeSet : MonoBehaviour {

	public void ButtonSE () {
		SoundManager.Instance.PlaySE (SOUNDNUMBER.BUTTON);
	}
}
