/*
 * Runs one web API request at a time and reports its outcome through state, with the reply body
 * kept for getResponse. Each request coroutine sets CONNECTING and stamps startTime, and Update
 * turns a request still CONNECTING after timeLimit seconds into TIMEOUT; setUp, run from Start,
 * resets all of this. Since httpObj, state and response are shared, a second request started
 * before the first ends overwrites the first one's outcome. Helpers for time splitting, loose JSON
 * reads, random strings, MD5 hex, encryption and screenshot sharing sit alongside.
 */
#define DEBUG
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

public class HttpConnector : MonoBehaviour
{
	public enum State
	{
		WAITING, CONNECTING, OK, NG, BAN, MAINTENANCE, NOTREACHABLE, TIMEOUT
	}
	/// <summary>
	/// Once a request ends, its result value stays until setUp or the next request changes it.
	/// </summary>
	public State state { get; set;}
	private WWW httpObj;
	private float startTime;
	private const float TIME_LIMIT = 30.0f;
	private string response;
	private float timeLimit = TIME_LIMIT;

	// Use this for initialization
	void Start ()
	{
		this.setUp();
	}

	// Update is called once per frame
	void Update ()
	{
		if (this.state == State.CONNECTING) {
			// A startTime of zero means no timer is running: setUp and this branch both clear it,
			// so the timeout fires once. Example: limit 30, stamped at 100.0, gives TIMEOUT on the
			// first frame past 130.0.
			if (this.startTime > 0.0f && Time.realtimeSinceStartup - this.startTime > this.timeLimit) {
				MyDebug.Log("TIME OUT");
				this.state = State.TIMEOUT;
				this.startTime = 0.0f;
				this.httpObj = null;
			}
		}
	}

	/// <summary>
	/// Start calls this with the default 30 seconds; calling it again with another limit before a
	/// request changes when Update reports TIMEOUT.
	/// </summary>
	public void setUp(float tLimit = TIME_LIMIT)
	{
		this.httpObj = null;
		this.state = State.WAITING;
		this.startTime = 0.0f;
		this.response = string.Empty;
		this.timeLimit = tLimit;
	}

	public string getResponse()
	{
		return this.response;
	}

	public bool GetNetworkReachability()
	{
		// Only NotReachable counts as offline; any carrier or local network link returns true even
		// if the API host is down.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return false;
		}
		return true;
	}

	//ユーザースタミナ情報取得
	public IEnumerator getUserStamina(string uid)
	{
		// The NOTREACHABLE exit below leaves startTime set but state no longer CONNECTING, so
		// Update never times it out.
		this.state = State.CONNECTING;
		//接続時間保存
		this.startTime = Time.realtimeSinceStartup;
		
		if (!this.GetNetworkReachability()) {
			this.state = State.NOTREACHABLE;
			yield break;
		}

		//POST先
		string url = "https://runner-api.example/runner_2016/c_user_stamina";
		
		//POSTデータ
		WWWForm form = new WWWForm();
		form.AddField("uid", uid);
		
		//HTTP通信
		httpObj = new WWW(url, form);
		yield return httpObj;
		
		//通信
		if (httpObj.error == null) {
			MyDebug.Log(httpObj.text);
			// Substring checks run in this order: BAN anywhere wins and leaves response untouched;
			// else NG anywhere gives NG with the body kept; else the body is kept and
			// maintenance_flag anywhere gives MAINTENANCE, otherwise OK. A body holding both NG
			// and BAN ends as BAN.
			if (httpObj.text.IndexOf("BAN") != -1) {
				this.state = State.BAN;
			} else if (httpObj.text.IndexOf("NG") == -1) {
				this.response = this.httpObj.text;
				if (httpObj.text.IndexOf("maintenance_flag") == -1) {
					this.state = State.OK;
				} else {
					this.state = State.MAINTENANCE;
				}
			} else {
				this.response = this.httpObj.text;
				this.state = State.NG;
			}
		} else {
			this.state = State.NG;
		}		
	}
		
	//スタミナ使用をWebAPIに通知
	public IEnumerator setUserStamina(string uid, int stage_type)
	{
		this.state = State.CONNECTING;
		//接続時間保存
		this.startTime = Time.realtimeSinceStartup;
		
		if (!this.GetNetworkReachability()) {
			this.state = State.NOTREACHABLE;
			yield break;
		}
		
		//POST先
		string url = "https://runner-api.example/runner_2016/c_user_stamina/stamina_use";
		
		//POSTデータ
		WWWForm form = new WWWForm();
		form.AddField("uid", uid);
		form.AddField("stg_type", "" + stage_type);
		
		//HTTP通信
		httpObj = new WWW(url, form);
		yield return httpObj;
		
		//通信
		if (httpObj.error == null) {
			MyDebug.Log(httpObj.text);
			if (httpObj.text.IndexOf("BAN") != -1) {
				this.state = State.BAN;
			} else if (httpObj.text.IndexOf("NG") == -1) {
				this.response = this.httpObj.text;
				if (httpObj.text.IndexOf("maintenance_flag") == -1) {
					this.state = State.OK;
				} else {
					this.state = State.MAINTENANCE;
				}
			} else {
				this.response = this.httpObj.text;
				this.state = State.NG;
			}
		} else {
			MyDebug.Log(httpObj.text);
			this.state = State.NG;
		}		
	}

	//ゲームオーバーをWebAPIに通知
	public IEnumerator setGameOver(string uid)
	{
		this.state = State.CONNECTING;
		//接続時間保存
		this.startTime = Time.realtimeSinceStartup;
		
		if (!this.GetNetworkReachability()) {
			this.state = State.NOTREACHABLE;
			yield break;
		}
		
		//POST先
		string url = "https://runner-api.example/runner_2016/c_game_over";
		
		//POSTデータ
		WWWForm form = new WWWForm();
		form.AddField("uid", uid);
		
		//HTTP通信
		httpObj = new WWW(url, form);
		yield return httpObj;

		//通信
		if (httpObj.error == null) {
			MyDebug.Log(httpObj.text);
			if (httpObj.text.IndexOf("BAN") != -1) {
				this.state = State.BAN;
			} else if (httpObj.text.IndexOf("NG") == -1) {
				this.response = this.httpObj.text;
				if (httpObj.text.IndexOf("maintenance_flag") == -1) {
					this.state = State.OK;
				} else {
					this.state = State.MAINTENANCE;
				}
			} else {
				this.response = this.httpObj.text;
				this.state = State.NG;
			}
		} else {
			this.state = State.NG;
		}
	}
	
	//サーバー時間取得
	public IEnumerator getServerTime()
	{
		this.state = State.CONNECTING;
		//接続時間保存
		this.startTime = Time.realtimeSinceStartup;
		
		if (!this.GetNetworkReachability()) {
			this.state = State.NOTREACHABLE;
			yield break;
		}
		
		//POST先
		string url = "https://runner-api.example/runner_2016/c_server_time";
		
		//HTTP通信
		httpObj = new WWW(url);
		yield return httpObj;

		//通信
		if (httpObj.error == null) {
			MyDebug.Log(httpObj.text);
			if (httpObj.text.IndexOf("BAN") != -1) {
				this.state = State.BAN;
			} else if (httpObj.text.IndexOf("NG") == -1) {
				this.response = this.httpObj.text;
				if (httpObj.text.IndexOf("maintenance_flag") == -1) {
					this.state = State.OK;
				} else {
					this.state = State.MAINTENANCE;
				}
			} else {
				this.response = this.httpObj.text;
				this.state = State.NG;
			}
		} else {
			this.state = State.NG;
		}		
	}

	//連想配列登録内容をWebAPIに送信
	//@param Dictionary<string, string> の連想配列
	public IEnumerator setResult(Dictionary<string, string> postData)
	{
		this.state = State.CONNECTING;
		//接続時間保存
		this.startTime = Time.realtimeSinceStartup;

		if (!this.GetNetworkReachability()) {
			this.state = State.NOTREACHABLE;
			yield break;
		}

		//POST先
		string url = "https://runner-api.example/runner_2016/c_my_rank/point_update";

		//POSTデータ
		WWWForm form = new WWWForm();
		foreach(KeyValuePair<string, string> post_arg in postData)
		{
			form.AddField(post_arg.Key, post_arg.Value);
		}
		
		//HTTP通信
		this.httpObj = new WWW(url, form);
		yield return httpObj;
		
		//通信
		if (this.httpObj.error == null) {
			MyDebug.Log(httpObj.text);
			if (httpObj.text.IndexOf("BAN") != -1) {
				this.state = State.BAN;
			} else if (httpObj.text.IndexOf("NG") == -1) {
				this.response = this.httpObj.text;
				if (httpObj.text.IndexOf("maintenance_flag") == -1) {
					this.state = State.OK;
				} else {
					this.state = State.MAINTENANCE;
				}
			} else {
				this.response = this.httpObj.text;
				this.state = State.NG;
			}
		} else {
			// Only development builds copy the error text into response; release builds keep the
			// previous response.
			if (Debug.isDebugBuild) {
				MyDebug.Log("error:" + this.httpObj.error);
				this.response = this.httpObj.error;
			}
			this.state = State.NG;
		}
	}
	//秒数を分・秒・1/100秒の配列に分割して返す
	public int[] getDivideTime(float time)
	{
		// Returns minutes, seconds and hundredths, each truncated: 125.678 gives {2, 5, 67}.
		int[] nums = new int[3];
		nums[0] = (int)Math.Floor(time/60);
		nums[1] = (int)Math.Floor(time%60);
		nums[2] = (int)((time %1)*100);
		// A hundredths value of 100 carries into seconds, and 60 seconds into minutes: {0, 59,
		// 100} becomes {1, 0, 0}.
		if(nums[2] == 100)
		{
			nums[2] = 0;
			nums[1] = (int)Math.Floor(time%60) + 1;
			if(nums[1] == 60)
			{
				nums[1] = 0;
				nums[0] = (int)Math.Floor(time/60) + 1;
			}
		}
		return nums;
	}
	/// <summary>
	/// Starts at the first occurrence of keyName anywhere in the text, takes what follows the next
	/// colon up to a comma or closing brace, and trims quotes. With {"a":"x","b":12}, key a yields
	/// x and key b yields 12; a value holding a colon, comma or closing brace is cut there.
	/// </summary>
	public string getJsonParam(string json, string keyName)
	{
		int headerIndex = json.IndexOf(keyName);
		string param = json.Substring(headerIndex);		
		string[] tmps1 = param.Split(':');
		string[] tmps2 = tmps1[1].Split(',');
		string[] tmps3 = tmps2[0].Split('}');
		param = tmps3[0].Trim('"');
		return param;
	}
	
	/// <summary>
	/// 第1引数は文字列の長さ、第二引数は文字列の数
	/// </summary>
	/// 
	public Queue<string> strRand(int len, int num)
	{
		//乱数で使う文字列
		string displayMojiretsu = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
		
		// 確保する文字数を決定
		StringBuilder sb = new StringBuilder(len * num);
		
		// 乱数の初期化
		RNGCryptoServiceProvider r = new RNGCryptoServiceProvider();
		// One random byte per character, reduced modulo the 62-character alphabet: byte 200 gives
		// 200 % 62 = 14, the letter e.
		byte[] randomBytes = new byte[len * num];
		r.GetBytes(randomBytes);
		
		// StringBuilder に格納する文字数だけループ
		for (int i = 0; i < len*num; i++)
		{
			// 文字列から何番目の文字かを乱数で取得
			int num_r = randomBytes[i] % displayMojiretsu.Length;
			
			// ひとますその文字を変数に格納
			char hanni_num = displayMojiretsu[num_r];
			
			// StringBuilder の末尾に変数の文字を追加
			sb.Append(hanni_num);
			
		}
		// StringBuilder 型を string 型に変換
		Queue<string> queue = new Queue<string>(num);
		string retStr = sb.ToString();
		// The single string is cut into num consecutive pieces of len characters; num 0 gives an
		// empty queue.
		for(int i=0;i<num;i++)
		{
			queue.Enqueue(retStr.Substring(i*len,len));
		}
		return queue;

	}
	/// <summary>
	/// Writes each of the 16 MD5 bytes of the UTF-8 text as two lowercase hex digits, 32 characters
	/// in all.
	/// </summary>
	public string calcMd5(string srcStr)
	{
		//文字列をMD5ハッシュ値に変換
		MD5 md5 = new MD5CryptoServiceProvider();
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(srcStr);
		byte[] retVal = md5.ComputeHash(bytes);
		StringBuilder sb = new StringBuilder();
		foreach (byte hash_val in retVal)
		{
			sb.Append(hash_val.ToString("x2"));
		}
		return sb.ToString();
	}
	public string EncryptRJ128(string sTime, string prm_iv, string prm_text_to_encrypt)
	{
		prm_text_to_encrypt = prm_text_to_encrypt.Trim();
		string[] tmps1 = sTime.Split(':');
		// Seconds are forced to zero, so a time ending 12:34:56 becomes 12:34:00 and the derived
		// key only changes once a minute.
		string sTime2 = tmps1[0]+ ":" + tmps1[1] + ":00";
		//文字列をDateTime型に変換する
		DateTime utcTime = DateTime.Parse(sTime2);

		//世界時と1BF(1970/01/01)との差を算出する
		TimeSpan span = utcTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		// Parse gives an unspecified kind, which ToUniversalTime treats as local time; the epoch
		// seconds followed by the salt text are hashed, and the 32 ASCII hex characters become the
		// key bytes.
		string key = calcMd5(span.TotalSeconds + "YOUR_KEY_SALT");
		string text_to_encrypt = prm_text_to_encrypt;
		RijndaelManaged aes = new RijndaelManaged();
		aes.Padding = PaddingMode.PKCS7;
		aes.Mode = CipherMode.ECB;
		aes.KeySize = 128;
		aes.BlockSize = 128;
		byte[] src = Encoding.ASCII.GetBytes(key);
		aes.Key = src;
		var encryptInstance = aes.CreateEncryptor();
		using (var ms = new System.IO.MemoryStream())
		using (var cs = new CryptoStream(ms, encryptInstance, CryptoStreamMode.Write))
		{
			var plainText = Encoding.ASCII.GetBytes(text_to_encrypt);
			
			//System.Security.Cryptography.CryptoStream クラスに書き込む。
			//これが、暗号化される。
			cs.Write(plainText, 0, plainText.Length);
			// FlushFinalBlock adds PKCS7 padding, so the output is the next multiple of 16 bytes
			// above the input length: 20 gives 32, and 16 also gives 32.
			cs.FlushFinalBlock();
			
			//暗号化されたデータを byte 配列で取得する。
			var result = ms.ToArray();
			return Convert.ToBase64String(result);
		}
		
	}

	//SNSで共有
	public IEnumerator SocialShare(int resultScore)
	{
		MyDebug.Log("SocialShare1");
		Application.CaptureScreenshot("ss_butsukarunner.png");
		// Capture happens at frame end, so the coroutine waits for it before going on to share.
		yield return new WaitForEndOfFrame();
		string text = string.Empty;
		string url = "https://www.publisher.example/miku_portal/runner/";
		string time_url = "https://runner-api.example/runner_2016/c_server_time";
		WWW result = new WWW(time_url);
		yield return result;
		DateTime now_time;
		// The share text stays empty when the time request fails or the body is not exactly
		// yyyy-MM-dd HH:mm:ss; otherwise server time compared with a fixed cutoff picks one of two
		// messages.
		if (result.error == null && DateTime.TryParseExact(result.text.Trim(), "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out now_time)) {
			MyDebug.Log(result.text);
			DateTime last_time = DateTime.ParseExact("2015-02-16 00:00:00", "yyyy-MM-dd HH:mm:ss", null);
			MyDebug.Log(now_time);
			MyDebug.Log(last_time);
			if (now_time <= last_time) {
				text = "「SNOW MIKU ブツカランナー」に参戦中！ランキング上位10名には特製グッズが貰えるよ！詳しくはサイトをチェック！" +
					"#ブツカランナー ";
			} else {
				text = "Android/iOSアプリ「ブツカランナー」に参戦中！ダッシュとジャンプで誰よりも早くゴールを目指そう！詳しくはサイトをチェック！ " +
					"#ブツカランナー ";
			}
		}
		string texture_url = Application.persistentDataPath + "/ss_butsukarunner.png";
		SocialConnector.Share(text, url, texture_url);
		MyDebug.Log("SocialShare2");
	}

}
