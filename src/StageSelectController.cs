using UnityEngine;

/// <summary>
/// Course select: opens the stage panel (LoadURL has put the course in PlayerPrefs "stg_type").
/// </summary>
public class StageSelectController : MonoBehaviour {

	public static StageSelectController instance;
	public GameObject stage_panel;

	void Awake () {
		instance = this;
	}

	public void OpenStagePanel () {
		stage_panel.SetActive (true);
	}
}
