/*
 * Handles a menu button click by switching on the game object's name. Link buttons map to a number
 * that is posted to the API, and the reply text is opened as a URL; stage and ranking buttons
 * store stg_type and rank_type in PlayerPrefs and open the matching panel. The _flag field drops
 * clicks that arrive while an earlier one is still being handled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI; 

public class LoadURL : MonoBehaviour, IPointerClickHandler
{

	private int no = -1;
	private bool _flag = false;

	public void Click()
	{
		this.StartCoroutine(this.OnClick());
	}

	private IEnumerator OnClick()
	{
		if(this._flag == false){
			this._flag = true;
			this.no = -1;
			string button_name = this.gameObject.name;
			// Names that merely contain button_stage_ranking or button_stage_select fold into one
			// case, and the rest of the name becomes stg_type, e.g. button_stage_select3 stores 3.
			if (this.gameObject.name.IndexOf("button_stage_ranking") != -1) {
				button_name = "button_stage_ranking";
			} else if (this.gameObject.name.IndexOf("button_stage_select") != -1) {
				button_name = "button_stage_select";
			}
			switch(button_name){
			case("button_web")://インフォメーションのブログのボタンがクリックされたら
				this.no = 1;
				break;
			case("banner_snow")://スノーミクのサイトのバナーのボタンがクリックされたら
				this.no = 2;
				break;
			case("button_twitter")://公式ツイッターボタンがクリックされたら
				this.no = 3;
				break;
			case("button_event")://成し遂げたボタンがクリックされたら
				this.no = 4;
				break;
			case("button_odori")://ミクの空ボタンがクリックされたら
				this.no = 5;
				break;
			case("button_zep")://公式サイトのボタンがクリックされたら
				this.no = 6;
				break;
			case("button_factory")://デザインボタンがクリックされたら
				this.no = 7;
				break;
			case("banner_nazo")://謎ボタンがクリックされたら
				this.no = 8;
				break;
			case("button_support")://よくある質問ボタンがクリックされたら
				this.no = 9;
				break;
			case("button_help")://ヘルプボタンがクリックされたら
				this.no = 10;
				break;
			case("button_stage_ranking")://ステージ別ランキングボタンがクリックされたら
				PlayerPrefs.SetString("stg_type", this.gameObject.name.Replace("button_stage_ranking",""));
				// Rewrites rank_type with its own stored value, so a missing key becomes 1 and an
				// existing one is kept.
				PlayerPrefs.SetString("rank_type", PlayerPrefs.GetString("rank_type", "1"));
				RankingController.instance.OpenPanel();
				break;
			case("button_stage_select")://ステージ別セレクトボタンがクリックされたら
				PlayerPrefs.SetString("stg_type", this.gameObject.name.Replace("button_stage_select",""));
				StageSelectController.instance.OpenStagePanel();
				break;
			case("button_challenge_stage_ranking")://チャレンジステージ別ランキングボタンがクリックされたら
				PlayerPrefs.SetString("stg_type", "100");
				PlayerPrefs.SetString("rank_type", PlayerPrefs.GetString("rank_type", "1"));
				RankingController.instance.OpenPanel();
				break;
			case("button_challenge_stage_select")://チャレンジステージ別セレクトボタンがクリックされたら
				PlayerPrefs.SetString("stg_type", "100");
				StageSelectController.instance.OpenStagePanel();
				break;
			// These tabs keep the last chosen stage, defaulting to 1, and set only the ranking
			// kind: 1, 2 or 3.
			case("ranking_all")://ランキング　総合
				PlayerPrefs.SetString("stg_type", PlayerPrefs.GetString("stg_type", "1"));
				PlayerPrefs.SetString("rank_type", "1");
				RankingController.instance.OpenPanel();
				break;
			case("ranking_time")://ランキング　タイムアタック
				PlayerPrefs.SetString("stg_type", PlayerPrefs.GetString("stg_type", "1"));
				PlayerPrefs.SetString("rank_type", "2");
				RankingController.instance.OpenPanel();
				break;
			case("ranking_jump")://ランキング　エアリアル
				PlayerPrefs.SetString("stg_type", PlayerPrefs.GetString("stg_type", "1"));
				PlayerPrefs.SetString("rank_type", "3");
				RankingController.instance.OpenPanel();
				break;
			}
			// Only link buttons set no; a name matching no case leaves it at -1, and nothing is
			// fetched.
			if(this.no != -1){
				Handheld.StartActivityIndicator();
				string url = "https://runner-api.example/runner_2016/c_url_get";
				WWWForm form = new WWWForm();
				form.AddField("no", this.no);
				WWW result = new WWW(url, form);
				yield return result;
				if(result.error == null){
					if(this.no == 9){
						// The support link gets a uid made from user_id with its last 10
						// characters removed, and only when the ID has at least 11 characters;
						// e.g. a 15-character ID sends its first 5, URL-escaped. Shorter or
						// missing IDs open nothing.
						if(PlayerPrefs.GetString("user_id", string.Empty) != string.Empty && PlayerPrefs.GetString("user_id", string.Empty).Length >= 11){
							string user_id_enc = WWW.EscapeURL(PlayerPrefs.GetString("user_id", string.Empty).Remove(PlayerPrefs.GetString("user_id", string.Empty).Length - 10, 10));
							Application.OpenURL(result.text + "?uid=" + user_id_enc);
						}
					}else{
						Application.OpenURL(result.text);
					}
				}
				// The indicator stops whether or not the request failed; a failed request opens no
				// page.
				Handheld.StopActivityIndicator();
			}
			this._flag = false;
			this.no = -1;
		}
	}

	public void OnPointerClick(PointerEventData evd)
	{
		Click();
	}
}
