using UnityEngine;

/// <summary>
/// Server notices of the top menu: the ban panel and the notice panel.
/// </summary>
public class ServerNotificationController : MonoBehaviour {

	public static ServerNotificationController instance;
	public GameObject ban_panel;
	public GameObject notice_panel;

	void Awake () {
		instance = this;
	}

	public void OpenBanPanel () {
		ban_panel.SetActive (true);
	}

	public void OpenNoticePanel () {
		notice_panel.SetActive (true);
	}
}
