/*
 * Registers a player name and keeps account panels in step with the server. CheckUserName
 * validates the name typed into NameInput and moves to a confirmation step, then OnSubmit sends
 * it. The server's reply is stored as the user_id that the ranking code later shortens and posts.
 * CheckRegistUserName, started from the ranking screen, opens the maintenance panel when the reply
 * contains NG, and Start shows the ban panel when a ban flag is stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RegistUserNameController : MonoBehaviour
{
	public static RegistUserNameController instance;

	private InputField mInput;
	private Text errorText;
	private Text getName;
	/** object */
	public GameObject user_name_regist;
	public GameObject stage_panel;
	public GameObject regist_panel;
	public GameObject call_back_panel;
	public GameObject error_back_panel;

	void Awake () {
		RegistUserNameController.instance = this;
	}

	void Start () {
		// A stored ban flag skips the name-input setup, but CloseErrorBackPanel below runs in both
		// cases.
		if (PlayerPrefs.GetInt("ban_user", 0) == 1) {
			ServerNotificationController.instance.OpenBanPanel();
		} else {
			GameObject nameInputObj	= GameObject.Find("NameInput");
			// The fields are looked up only in scenes that contain NameInput; elsewhere mInput,
			// errorText and getName stay null.
			if (nameInputObj != null) {
				mInput				= GameObject.Find("NameInput").GetComponent<InputField>();
				errorText			= GameObject.Find("errorText").GetComponent<Text>();
				getName				= GameObject.Find("GetName").GetComponent<Text>();
				CloseCallBackPanel();
				user_name_regist.SetActive(false);
			} else {
				MyDebug.Log("input is null");
			}
		}
		CloseErrorBackPanel();
	}

	public IEnumerator OnSubmit()
	{
		string user_name	= mInput.text;
		// A name passes only when it is not blank and every character is hiragana, katakana, or an
		// ASCII letter or digit.
		if (!IsNullOrWhiteSpace(user_name) && CheckName(user_name)) {
		errorText.text		= string.Empty;

		string url =  "https://game.example/runner_2016/c_user_name_regist";
		WWWForm form = new WWWForm();
		form.AddField("input_name", user_name);
		WWW result = new WWW(url, form);
		yield return result;
		// Any reply without "NG" counts as success, and the whole body is stored as user_id.
		if (result.error == null && result.text.IndexOf("NG") == -1) {
			getName.text		= "「" + user_name + "」";
			PlayerPrefs.SetString("user_id", result.text);

			// Check完了の場合 ステージ選択パネルへ遷移
			stage_panel.SetActive(true);
			user_name_regist.SetActive(false);
          	UserStaminaController.instance.GetStamina();
			TopMenuController.instance.ShowFooter();
			LoadTopMenu();
		} else {
			// Check途中の場合でもNGの場合は
			ServerNotificationController.instance.OpenNoticePanel();
			// On failure, the notice panel stays visible for one second before the top menu
			// reloads.
			Invoke("LoadTopMenu", 1f);
			}
		} else {
			user_name_regist.SetActive(true);
			MyDebug.Log("IsNullOrWhiteSpace: " + errorText.text);
			if (IsNullOrWhiteSpace(user_name) || !CheckName(user_name)) {
				errorText.text		= "使えない文字が入力されています";
			} else {
				errorText.text		= "ひらがな・カタカナ・半角英数字で入力してください";
			}
		}
	}

	public void LoadTopMenu() {
		Application.LoadLevel("TopMenu");
	}

	public bool CheckName(string name) {
		// Returns false for an empty name or when CheckMoji finds a character outside the allowed
		// sets; for example, "ab c" fails on the space.
		if (name.Length < 1 || CheckMoji (name)) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns true at the first disallowed character, so true means the name is rejected.
	/// </summary>
	private bool CheckMoji(string name) {
		foreach (char s in name) {
			var hiragana	= isHiragana (s);
			var katakana	= isKatakana (s);
			var eisuuji		= isEisuuji (s);
			if (!hiragana && !katakana && !eisuuji) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true at the first character that is not hiragana; the next two helpers follow the
	/// same pattern for their own sets.
	/// </summary>
	private bool CheckHiragana(string name) {
		foreach (char s in name) {
			var hiragana	= isHiragana (s);
			if (!hiragana) {
				return true;
			}
		}
		return false;
	}

	private bool CheckKatakana(string name) {
		foreach (char s in name) {
			var katakana = isKatakana (s);
			if (!katakana) {
				return true;
			}
		}
		return false;
	}

	private bool CheckEisuuji(string name) {
		foreach (char s in name) {
			var eisuuji = isEisuuji (s);
			if (!eisuuji) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Unlike the other checks, this returns true when any character is a kanji.
	/// </summary>
	private bool CheckKanji(string name) {
		foreach (char s in name) {
			var kanji = isKanji (s);
			if (kanji) {
				return true;
			}
		}
		return false;
	}

	//ひらがな判定メソッド
	private bool isHiragana(char c) {
		// Besides the hiragana block, it also accepts the prolonged sound mark U+30FC and U+30A0.
		return (('\u3041' <= c && c <= '\u309f') || c == '\u30fc' || c == '\u30a0');
	}

	//カタカナ判定メソッド
	private bool isKatakana(char c) {
		// Covers the katakana block, the katakana phonetic extensions, and the combining voiced
		// marks U+3099 to U+309C.
		return (('\u30a0' <= c && c <= '\u30ff') || ('\u31f0' <= c && c <= '\u31ff') || ('\u3099' <= c && c <= '\u309c'));
	}

	private bool isEisuuji(char c) {
		// ASCII only, so full-width letters and digits are rejected.
		return (('0' <= c && c <= '9') || ('a' <= c && c <= 'z') || ('A' <= c && c <= 'Z'));
	}

	//漢字判定メソッド
	private bool isKanji(char c) {
		if (char.IsHighSurrogate(c)) {
			return (c >= '\ud840' && c < '\ud869' && char.IsLowSurrogate(c) || c == '\ud869' && c >= '\udc00' && c <= '\udedf');
		} else {
			// Non-surrogate characters are tested against the CJK unified ideographs,
			// compatibility ideographs and extension A ranges.
			return (('\u4e00' <= c && c <= '\u9fcf') || ('\uf900' <= c && c <= '\ufaff') || ('\u3400' <= c && c <= '\u4dbf'));
		}
	}

	public static bool IsNullOrWhiteSpace(string value) {
		// Trim removes leading and trailing whitespace, so "   " counts as blank.
		return value == null || value.Trim() == string.Empty;
	}

	public void CheckUserName() {
		// The typed text is copied to the confirmation label before validation, so it appears even
		// when the name is rejected.
		getName.text	= mInput.text;
		MyDebug.Log("CheckUserName: " + getName.text);
		if (IsNullOrWhiteSpace(getName.text) || !CheckName(getName.text)) {
			MyDebug.Log("TRUE");
			errorText.text		= "使えない文字が入力されています";
		} else {
			MyDebug.Log("ELSE");
			// A valid name swaps the registration panel for the confirmation panel; SubmitUserName
			// then sends it.
			CloseRegistPanel();
			OpenCallBackPanel();
		}
	}

	public void SubmitUserName() {
		StartCoroutine("OnSubmit");
	}

	internal void DoCheckRegistUserName() {
		StartCoroutine("CheckRegistUserName");
	}

	public void DoUserDelete() {
		PlayerPrefs.DeleteAll();
		Application.LoadLevel("TopMenu");
	}

	public IEnumerator CheckRegistUserName() {
		string url		= "https://game.example/runner_2016/c_user_stamina";
		Dictionary<string, string> post = new Dictionary<string, string>();
		// Unlike the other requests, a short id is sent whole here instead of being left out.
		if (PlayerPrefs.GetString("user_id", string.Empty).Length >= 11) {
			post.Add("uid", PlayerPrefs.GetString("user_id", string.Empty).Remove(PlayerPrefs.GetString("user_id", string.Empty).Length - 10));
		} else {
			post.Add("uid", PlayerPrefs.GetString("user_id", string.Empty));
		}
		WWWForm form = new WWWForm();
		foreach (KeyValuePair<string, string> post_arg in post) {
			form.AddField(post_arg.Key, post_arg.Value);
		}
		WWW www			= new WWW(url, form);
		yield return www;
		if (www.error == null && www.text.IndexOf("NG") != -1) {
			/* メンテナンス */
			OpenErrorBackPanel();
		}
	}

	public void RegistUserName() {
		string user_id		= string.Empty;
		// GetString without a default returns an empty string for a missing key, so a new player
		// sees the registration panel.
		if (PlayerPrefs.GetString("user_id") != string.Empty) {
			user_id			= PlayerPrefs.GetString("user_id");
		}
		if (user_id == string.Empty) {
			user_name_regist.SetActive(true);
			call_back_panel.SetActive(false);
			stage_panel.SetActive(false);
		}
	}

	/* ユーザー情報登録パネル表示 */
	public void OpenRegistPanel() {
		regist_panel.SetActive(true);
	}

	/* ユーザー情報登録パネル非表示 */
	public void CloseRegistPanel() {
		regist_panel.SetActive(false);
	}

	public void OpenCallBackPanel() {
		call_back_panel.SetActive(true);
	}
	public void CloseCallBackPanel() {
		call_back_panel.SetActive(false);
	}
	/* メンテナンスパネル表示 */
	public void OpenErrorBackPanel() {
		error_back_panel.SetActive(true);
		// Also hides the stage panel and closes the top screen, leaving the maintenance and
		// registration panels in view.
		user_name_regist.SetActive(true);
		stage_panel.SetActive(false);

		Debug.Log("OpenErrorBackPanel");
		TopMenuController.instance.CloseTop();
	}
	/* メンテナンスパネル非表示 */
	public void CloseErrorBackPanel() {
		error_back_panel.SetActive(false);
		user_name_regist.SetActive(false);
	}

	public void DebugUserDelete() {
		if (Debug.isDebugBuild) {
			if (PlayerPrefs.GetString("user_id", string.Empty) == string.Empty) {
				return;
			}
			StartCoroutine("DoDebugUserDelete");
		}
	}

	public IEnumerator DoDebugUserDelete() {
		if (Debug.isDebugBuild) {
			string url 	= "https://game.example/runner_2016/c_develop_user/user_delete";
			Dictionary<string, string> post = new Dictionary<string, string>();
			if (PlayerPrefs.GetString("user_id", string.Empty).Length >= 11) {
				post.Add("uid", PlayerPrefs.GetString("user_id", string.Empty).Remove(PlayerPrefs.GetString("user_id", string.Empty).Length - 10));
			}
			WWWForm form = new WWWForm();
			foreach (KeyValuePair<string, string> post_arg in post) {
				form.AddField(post_arg.Key, post_arg.Value);
			}
			WWW www		= new WWW(url, form);
			yield return www;
			// The local id is cleared whatever the server replied, and the top menu then reloads
			// as for a new player.
			PlayerPrefs.SetString("user_id", string.Empty);
			Application.LoadLevel("TopMenu");
		}
	}
}
