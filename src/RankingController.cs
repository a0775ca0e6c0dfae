/*
 * Builds the ranking screen from the server's ranking list and handles the ranking reward.
 * OpenPanel sets the title and calls OpenRanking. OpenRanking is guarded by list_make_flag; it
 * refreshes the tab sprites through SetButton, clears old rows and starts the GetRanking
 * coroutine. Both read rank_type and stg_type from PlayerPrefs. GetRanking posts those values with
 * a shortened user id, fills the player header and one row per list entry, and stores the player's
 * rank in user_ranking, which RankingPresent checks before requesting a reward code. Status
 * replies go to ban, name-check or maintenance handling instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Text;
using System.Reflection;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class RankingController : MonoBehaviour {
	/// <summary>
	/// Set in Awake so other controllers can reach this component; if more than one exists, the
	/// last to wake is kept.
	/// </summary>
	public static RankingController instance;
	/// <summary>
	/// Frame sprites are indexed by rank minus one for ranks 1 to 3. GetRanking uses index 3 for
	/// every lower rank, so the array needs at least four entries.
	/// </summary>
	public Sprite[] flame_image = new Sprite[3];
	/// <summary>
	/// Medal sprites are indexed by rank minus one for ranks 1 to 3.
	/// </summary>
	public Sprite[] rank_image = new Sprite[2];
	/** footer objects */
	public GameObject navi;
	/** other objects */
	public GameObject stage_panel;
	public GameObject ranking_panel;
	public GameObject ranking_data_obj;
	public GameObject ranking_grid;
	public GameObject player_data_obj;
	public GameObject scroll_view;
	public GameObject call_back_panel;
	public GameObject present_view;
	public GameObject ui_grid;
	/** user reankin */
	private int user_ranking;
	/** user information */
	private Text user_id, user_password;
	private Text ranking;
	/// <summary>
	/// True while a ranking request is in flight; OpenRanking returns early while it is set.
	/// </summary>
	private bool list_make_flag;
	// 追加
	private Image ranking_all;
	private Image ranking_jump;
	private Image ranking_time;
	private Text ranking_time_obj;
	/// <summary>
	/// SetButton puts index 0 on the selected tab and index 1 on the others.
	/// </summary>
	public Sprite[] button_image = new Sprite[2];

	void Awake () {
		RankingController.instance = this;
	}
	/// <summary>
	/// The tab images and labels must be looked up before SetButton runs, because SetButton writes
	/// to them.
	/// </summary>
	void Start () {
		ranking_all = GameObject.Find("ranking_all").GetComponent<Image>();
		ranking_jump = GameObject.Find("ranking_jump").GetComponent<Image>();
		ranking_time = GameObject.Find("ranking_time").GetComponent<Image>();
		ranking_time_obj = GameObject.Find("time_label").GetComponent<Text>();
		ranking = GameObject.Find("Ranking").GetComponent<Text>();

		/* 表示ボタン切り替え */
		SetButton();

		ClosePanel();
		CloseCallBackPanel();
		ClosePresentPanel();
	}

	/* ボタン画像表示切り替え */
	public void SetButton() {

		// Both default to "1" when unset, so a new player sees the first tab selected.
		string rank_type = PlayerPrefs.GetString("rank_type", "1");
		string stg_type = PlayerPrefs.GetString("stg_type", "1");

		switch (rank_type) {
			case "1":
				ranking_all.sprite = button_image[0];
				ranking_time.sprite = button_image[1];
				ranking_jump.sprite = button_image[1];
				break;

			case "2":
				ranking_all.sprite = button_image[1];
				ranking_time.sprite = button_image[0];
				ranking_jump.sprite = button_image[1];
				break;

			case "3":
				ranking_all.sprite = button_image[1];
				ranking_time.sprite = button_image[1];
				ranking_jump.sprite = button_image[0];
				break;

			// Any other rank_type leaves the three sprites as they were.
			default:
				break;
		}

		// Stage type "100" is the one OpenPanel titles as the challenge course; it gets a
		// different column label.
		if (stg_type == "100") {
			ranking_time_obj.text = "走行距離";
		} else {
			ranking_time_obj.text = "クリアタイム";
		}
	}

	/* ランキング画面表示 */
	public void OpenPanel() {
		ranking_panel.SetActive(true);
		stage_panel.SetActive(false);
		navi.SetActive(true);
		// Here a missing stg_type defaults to empty, which falls to the course title built with
		// "1".
		if (PlayerPrefs.GetString("stg_type", string.Empty) == "100") {
			ranking.text = "チャレンジコース ランキング";
		} else {
			ranking.text = "コース" + PlayerPrefs.GetString("stg_type", "1") + " ランキング";
		}
		OpenRanking();
	}

	/* ランキング画面非表示 */
	public void ClosePanel() {
		// Old rows are removed before the panel is hidden. CloseCallBackPanel reactivates the
		// scroll view, so the next open starts from the list state.
		DeleteRanking();
		CloseCallBackPanel();
		ranking_panel.SetActive(false);
	}

	/* コールバックパネル表示 */
	public void OpenCallBackPanel() {
		scroll_view.SetActive(false);
		call_back_panel.SetActive(true);
	}

	/* コールバックパネル非表示 */
	public void CloseCallBackPanel() {
		scroll_view.SetActive(true);
		call_back_panel.SetActive(false);
	}

	/* プレゼントパネル表示 */
	public void OpenPresentPanel() {
		present_view.SetActive(true);
	}

	/* プレゼントパネル非表示 */
	public void ClosePresentPanel() {
		present_view.SetActive(false);
	}

	/* ランキング報酬取得 */
	public void GetRankingPresent() {
		StartCoroutine("RankingPresent");
	}

	/* ランキングデータ削除 */
	public void DeleteRanking() {
		List<Transform> children = new List<Transform>();
		int i = 0, tmpCount = 0;
		// tmpCount is still 0 on the first pass, so the first child of ui_grid is skipped. Every
		// later child whose name contains "RankingData_" is destroyed.
		foreach (Transform child in ui_grid.transform) {
			if (i < tmpCount) {
				if (child.name.IndexOf("RankingData_") != -1) {
					Destroy(child.gameObject);
				}
			}
			tmpCount++;
		}
	}

	/* ランキング表示 */
	public void OpenRanking() {
		if (list_make_flag) {
			return;
		}
		GoogleAnalyticsController.instance.SendScreen("Open Ranking");
		/* 表示ボタン切り替え */
		SetButton();

		// The flag is set before the coroutine starts and cleared by GetRanking when it finishes,
		// so repeated taps in between are ignored.
		list_make_flag = true;
		DeleteRanking();
		StartCoroutine(GetRanking());
	}

	public void SendMail() {
	}

	public IEnumerator GetRanking() {
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.InversedLarge);
		// The spinner started here is stopped by each outcome of the request below.
		Handheld.StartActivityIndicator();
		string rank_type = PlayerPrefs.GetString("rank_type", "1");
		string stg_type = PlayerPrefs.GetString("stg_type", string.Empty);
		string url =  "https://game.example/runner_2016/c_my_rank/ranking_list";
		Dictionary<string, string> post = new Dictionary<string, string>();
		// Ids of 11 or more characters are sent with their last 10 characters dropped; for
		// example, a 15-character id sends its first 5. Shorter ids send no uid field.
		if (PlayerPrefs.GetString("user_id", string.Empty).Length >= 11) {
			post.Add("uid", PlayerPrefs.GetString("user_id", string.Empty).Remove(PlayerPrefs.GetString("user_id", string.Empty).Length - 10));
		}
		post.Add("stg_type", PlayerPrefs.GetString("stg_type", string.Empty));
		post.Add("rank_type", PlayerPrefs.GetString("rank_type", string.Empty));
		WWWForm form = new WWWForm();
		foreach (KeyValuePair<string, string> post_arg in post) {
			form.AddField(post_arg.Key, post_arg.Value);
		}
		WWW www = new WWW(url, form);
		yield return www;
		string ranking_data = string.Empty;
		if (www.error == null && www.text != null) {
			Debug.Log(www.text);
			ranking_data = www.text;
			JSONObject json = new JSONObject(ranking_data);
			Debug.Log(json);
			// Replies of at least 25 characters are treated as a ranking list. Shorter ones are
			// matched against the prefixes BAN, NG and ranking_maintenance_flag.
			if (ranking_data.Length >= 25) {
				Debug.Log("ranking_data: " + ranking_data);
				try {
					// A successful list clears a ban flag stored by an earlier BAN reply and
					// reloads the top menu.
					if (PlayerPrefs.GetInt("ban_user", 0) == 1) {
						PlayerPrefs.SetInt("ban_user", 0);
						Application.LoadLevel("TopMenu");
					}
					GameObject player = GameObject.Find("PlayerName");
					if (player != null) {
						Text player_name 	= GameObject.Find("PlayerName").GetComponentInChildren<Text>();
						Text player_rank 	= GameObject.Find("PlayerRankNow").GetComponentInChildren<Text>();
						Text player_point  	= GameObject.Find("PlayerNextPoint").GetComponentInChildren<Text>();
						// The last JSON element holds the player's own name, rank and points to
						// the next rank; the elements before it are the list entries.
						if (json[json.Count - 1] != null) {
							player_name.text 	=  json[json.Count - 1].GetField("my_name").str;
							player_rank.text	=  json[json.Count - 1].GetField("my_rank").str + " 位";
						} else {
							player_name.text 	=  "??";
							player_rank.text	=  "?? 位";
						}

						if (json[json.Count - 1] != null) {
							// When next_rank_need_point is "XXX", or the player element is
							// missing, user_ranking becomes 999999, which fails the top-10 test in
							// RankingPresent.
							if (json[json.Count - 1].GetField("next_rank_need_point").str != "XXX") {
				                switch(rank_type){
					                case "1":
						                // Points are parsed as an int and comma-grouped, so
						                // "12345" shows as "12,345 Pt". A non-integer value throws
						                // into the catch below.
						                player_point.text	=  commaString(int.Parse(json[json.Count - 1].GetField("next_rank_need_point").str)) + " Pt";
						                break;

					                case "2":
						                if (stg_type == "100") {
							                player_point.text	=  json[json.Count - 1].GetField("next_rank_need_point").str + " m";
						                } else {
							                player_point.text	=  json[json.Count - 1].GetField("next_rank_need_point").str;
						                }
						                break;

					                case "3":
						                // Type "3" values are floats shown with two decimals, so
						                // "3.14159" becomes "3.14 m".
						                float distance = float.Parse(json[json.Count - 1].GetField("next_rank_need_point").str);
						                player_point.text	=  distance.ToString("F2") + " m";
						                break;
				                }
								user_ranking = int.Parse(json[json.Count - 1].GetField("my_rank").str);
							} else {
								player_point.text	=  "XXX Pt";
								user_ranking = 999999;
							}
						} else {
							player_point.text	=  "XXX Pt";
							user_ranking = 999999;
						}
					}
					Debug.Log("user_ranking: " + user_ranking);
					GameObject ranking_object 	= ranking_data_obj;
					Image ranking_sprite;
					Text user_rank, user_name, user_score;
					Image flame;
					// 該当データがない場合の表示
					if (json.Count == 1) {
						ranking_sprite	= ranking_data_obj.transform.Find("RankingImage").GetComponentInChildren<Image>();
						user_rank		= ranking_data_obj.transform.Find("UserRank").GetComponentInChildren<Text>();
						user_name		= ranking_data_obj.transform.Find("UserName").GetComponentInChildren<Text>();
						user_score		= ranking_data_obj.transform.Find("UserScore").GetComponentInChildren<Text>();
						user_rank.text 	= string.Empty;
						user_name.text 	= "データがありません";
						user_score.text = string.Empty;
						ranking_sprite.enabled = false;
					}
					// The loop stops before the last element because that element is the player's
					// own data.
					for(int i = 0; i < json.Count - 1; i++){
						// Entry 0 reuses the template row itself. Each later entry is a clone
						// named RankingData_ plus its index, which is the name DeleteRanking
						// matches.
						if (i != 0) {
							ranking_object = GameObject.Instantiate(ranking_data_obj);
							if(ranking_object != null && ranking_grid != null) {
								// The clone is parented under the grid with a reset local
								// transform and the grid's layer, so it lays out like the
								// template.
								ranking_object.transform.parent			= ranking_grid.transform;
								ranking_object.transform.localPosition	= Vector3.zero;
								ranking_object.transform.localRotation	= Quaternion.identity;
								ranking_object.transform.localScale		= Vector3.one;
								ranking_object.layer					= ranking_grid.layer;
							}
							ranking_object.name = "RankingData_" + i;
							ranking_sprite	= ranking_object.transform.Find("RankingImage").GetComponentInChildren<Image>();
							user_rank		= ranking_object.transform.Find("UserRank").GetComponentInChildren<Text>();
							user_name		= ranking_object.transform.Find("UserName").GetComponentInChildren<Text>();
							user_score		= ranking_object.transform.Find("UserScore").GetComponentInChildren<Text>();
							flame			= ranking_object.transform.Find("Frame").GetComponentInChildren<Image>();
						} else {
							ranking_sprite	= ranking_data_obj.transform.Find("RankingImage").GetComponentInChildren<Image>();
							user_rank		= ranking_data_obj.transform.Find("UserRank").GetComponentInChildren<Text>();
							user_name		= ranking_data_obj.transform.Find("UserName").GetComponentInChildren<Text>();
							user_score		= ranking_data_obj.transform.Find("UserScore").GetComponentInChildren<Text>();
							flame			= ranking_data_obj.transform.Find("Frame").GetComponentInChildren<Image>();
						}
						// Re-enabled each time, because an earlier no-data or low-rank display may
						// have hidden the template's medal.
						ranking_sprite.enabled = true;
						// Ranks 1 to 3 get a medal and a frame at index rank minus one (rank 2
						// uses index 1) and blank rank text. Rank 4 and below show the number and
						// frame index 3.
						if (int.Parse(json[i].GetField("rank").str) < 4) {
							ranking_sprite.sprite = rank_image[int.Parse(json[i].GetField("rank").str) - 1];
							user_rank.text = string.Empty;
							flame.sprite = flame_image[int.Parse(json[i].GetField("rank").str) - 1];
						} else {
							user_rank.text = json[i].GetField("rank").str + "位 ";
							ranking_sprite.enabled = false;
							flame.sprite = flame_image[3];
						}
						user_name.text = json[i].GetField("user_name").str + " さん";
		                switch(rank_type){
			                case "1":
				                user_score.text = commaString(int.Parse(json[i].GetField("point").str)) + " Pt";
				                break;

			                case "2":
				                string score = json[i].GetField("point").str;
				                if (stg_type == "100") {
					                // The verbatim pattern is a backslash followed by b, so that
					                // two-character sequence is stripped, not a backspace
					                // character.
					                user_score.text	=  score.Replace(@"\b", string.Empty) + " m";
				                } else {
					                user_score.text	=  score.Replace(@"\b", string.Empty);
				                }
				                break;

			                case "3":
				                float distance = float.Parse(json[i].GetField("point").str);
				                user_score.text = distance.ToString("F2") + " m";
				                break;
		                }
					}
					list_make_flag = false;
				} catch (Exception e) {
					MyDebug.Log(e);
					OpenCallBackPanel();
					list_make_flag = false;
					Handheld.StopActivityIndicator();
				}
			} else if (ranking_data.IndexOf("BAN") == 0) {
				/* 利用制限ユーザー */
					MyDebug.Log("BAN USER");
					// The flag survives the scene load. RegistUserNameController.Start reads it to
					// show the ban panel, and the next successful list clears it.
					PlayerPrefs.SetInt("ban_user", 1);
					Application.LoadLevel("TopMenu");
			} else if (ranking_data.IndexOf("NG") == 0) {
				/* 利用制限ユーザー */
					MyDebug.Log("CHECK USER NAME");
					ClosePanel();
					list_make_flag = false;
					// An NG reply closes the ranking and has RegistUserNameController check the
					// account on the server.
					RegistUserNameController.instance.DoCheckRegistUserName();
			} else if (ranking_data.IndexOf("ranking_maintenance_flag") == 0) {
				/* ランキング メンテナンス */
					MyDebug.Log("maintenance");
					OpenCallBackPanel();
					Text ranking_maintenance_text 	= GameObject.Find("GetMessage").GetComponentInChildren<Text>();
					// The maintenance message is read from the first JSON element of the same
					// reply, when it has one.
					if (json[0] != null) ranking_maintenance_text.text	= json[0].GetField("ranking_maintenance_text").str;
					list_make_flag = false;
					Handheld.StopActivityIndicator();
				} else {
					MyDebug.Log("else");
					OpenCallBackPanel();
					list_make_flag = false;
					Handheld.StopActivityIndicator();
				}
				// Every branch that got a reply ends here, so the spinner stops even when a branch
				// already stopped it.
				Handheld.StopActivityIndicator();
		} else {
			// ranking_dataがnullの場合の表示
			Image ranking_sprite	= ranking_data_obj.transform.Find("RankingImage").GetComponentInChildren<Image>();
			Text user_rank		= ranking_data_obj.transform.Find("UserRank").GetComponentInChildren<Text>();
			Text user_name		= ranking_data_obj.transform.Find("UserName").GetComponentInChildren<Text>();
			Text user_score		= ranking_data_obj.transform.Find("UserScore").GetComponentInChildren<Text>();
			user_rank.text 	= string.Empty;
			user_name.text 	= "データがありません";
			user_score.text = string.Empty;
			ranking_sprite.enabled = false;
			list_make_flag = false;
			Handheld.StopActivityIndicator();
		}
	}

	/// <summary>
	/// Requests a reward code only when the server time is at or before the fixed open time and the
	/// last loaded rank is 10 or better. Every other case ends without output.
	/// </summary>
	public IEnumerator RankingPresent() {
		string time_url =  "https://game.example/runner_2016/c_server_time";
		WWW result = new WWW(time_url);
		yield return result;
		// Server time must arrive as "yyyy-MM-dd HH:mm:ss", otherwise nothing is requested.
		DateTime now_time;
		if (result.error == null && DateTime.TryParseExact(result.text.Trim(), "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out now_time)) {
			DateTime open_time	= DateTime.ParseExact("2015-02-17 00:00:00", "yyyy-MM-dd HH:mm:ss", null);
			if (open_time >= now_time) {
				if (user_ranking <= 10) {
					string url =  "https://game.example/runner_2016/c_my_rank/serial_issue";
					Dictionary<string, string> post = new Dictionary<string, string>();
					if (PlayerPrefs.GetString("user_id", string.Empty).Length >= 11) {
						post.Add("uid", PlayerPrefs.GetString("user_id", string.Empty).Remove(PlayerPrefs.GetString("user_id", string.Empty).Length - 10));
					}
					post.Add("stg_type", PlayerPrefs.GetString("stg_type", string.Empty));
					WWWForm form = new WWWForm();
					foreach (KeyValuePair<string, string> post_arg in post) {
						form.AddField(post_arg.Key, post_arg.Value);
					}
					WWW www = new WWW(url, form);
					yield return www;
					string present_data = string.Empty;
					if (www.error == null) {
						present_data = www.text;
					}
					// The reply is shown only when it is non-empty and contains neither "NG" nor
					// "OUTSIDETHERANKING"; a network error leaves it empty.
					if (present_data != string.Empty && present_data.IndexOf("NG") == -1 && present_data.IndexOf("OUTSIDETHERANKING") == -1) {
						present_view.SetActive(true);
						user_id = GameObject.Find("UserId").GetComponentInChildren<Text>();
						user_password = GameObject.Find("UserPass").GetComponentInChildren<Text>();
						// The shown id is shortened the same way as the posted uid, and the reply
						// body is displayed as the password.
						user_id.text = PlayerPrefs.GetString("user_id", string.Empty).Remove(PlayerPrefs.GetString("user_id", string.Empty).Length - 10);
						user_password.text = present_data;
					}
				}
			}
		}
	}

	/// <summary>
	/// Formats with thousands separators and no decimals, so 1234567 gives "1,234,567" and 0 gives
	/// "0".
	/// </summary>
	public string commaString(object num) {
		return string.Format("{0:#,##0}", num);
	}
}
