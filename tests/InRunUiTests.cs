/*
 * Drives UIController in sc1 through Host's clicks and the texts it shows: the HUD, pause, the
 * clear and result flow, the error dialogs and the game over. Tests either let the player run
 * (run: true) or switch PlayerCtrlNew off and set GameSystemController's state and counters
 * themselves through Clear and Over. Answers come from GameServer, whose request lines are kept in
 * serverLog as "POST path -> reply", or from FakeServer, whose answers map each path to its reply.
 * Until steps frames until a condition holds and fails after max frames; Opens and ToMenu are
 * waits built on it.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using S = GameSystemController.State;

/// <summary>UIController in the stage scenes: HUD, pause, clear and result, error dialogs, game over.</summary>
public class InRunUiTests : World, IDisposable
{
	GameServer server;
	FakeServer fake;
	ConcurrentDictionary<string, string> answers => fake.answers;
	readonly StringWriter serverLog = new StringWriter();
	GameSystemController gsc;

	/// <summary>
	/// Stops whichever servers the test started, then World's own Dispose.
	/// </summary>
	void IDisposable.Dispose()
	{
		server?.Stop();
		fake?.Stop();
		Dispose();
	}

	string Log => output.ToString();
	string Served => serverLog.ToString();

	// The server stand-in with this device's user registered; returns the uid it knows.
	string Serve()
	{
		server = GameServer.Start();
		server.Log = serverLog;
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
		string id = HttpConnectorTests.Register(server, "ゆき");
		PlayerPrefs.SetString("user_id", id);
		// The uid is the stored id without its last ten characters.
		return id.Remove(id.Length - 10);
	}

	// A server of the test's own (user 42).
	void Fake()
	{
		fake = new FakeServer();
		// Ten characters follow the 42, which the game drops as with a registered id, so the user
		// is 42.
		PlayerPrefs.SetString("user_id", "42abcdefghij");
		Defaults();
	}

	void Defaults()
	{
		// The current time keeps the encryption key's minute in step with the game's clock.
		answers["c_server_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		// Default replies: three ranks of 1 without new records, stamina 3 and an OK game over.
		answers["c_my_rank/point_update"] = "1-1-1-0-0-0";
		answers["c_user_stamina"] = "{\"befor_stamina\":3}";
		answers["c_game_over"] = "OK";
	}

	string Post(string path, params (string k, string v)[] fields) =>
		new HttpClient().PostAsync(server.BaseUrl + "/runner_2016/" + path, new FormUrlEncodedContent(fields.ToDictionary(f => f.k, f => f.v)))
			.Result.Content.ReadAsStringAsync().Result;

	// Loads sc1. Without `run` the player script is off and the test plays its part: one frame, then PLAYING.
	void Load(bool run = false)
	{
		Host.RegisterScenes();
		Engine.LoadScene("sc1");
		Grab(run);
	}

	void Grab(bool run)
	{
		gsc = Get<GameSystemController>("GS/GameSystemController");
		Get<PlayerCtrlNew>("PlayerTop").enabled = run;
		if (run) return;
		// One frame lets the scene start; PLAYING is then set directly, skipping the countdown.
		Engine.Frame();
		gsc.state = S.PLAYING;
	}

	static void Net(bool on) => Application.internetReachability = on ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

	// A game over as the player reports it, its labels skipped.
	void Over()
	{
		// One frame shows the game over before its labels are skipped.
		gsc.state = S.GAMEOVER;
		Engine.Frame();
		Click("BtnSkipGameOver");
	}

	// The player's part up to the goal: time and coins, `cps` of the four checkpoints, then CLEAR.
	void Clear(float time = 95.7f, int g = 0, int s = 0, int c = 0, int cps = 4)
	{
		gsc.playTimer = time;
		gsc.CoinG = g; gsc.CoinS = s; gsc.CoinC = c;
		// checkPointSet marks each of the first cps checkpoints, so fewer than four leaves the run
		// incomplete.
		for (int n = 0; n < cps; n++) gsc.checkPointSet(n);
		gsc.state = S.CLEAR;
	}

	void Until(Func<bool> done, int max = 900)
	{
		for (int i = 0; i < max && !done(); i++) Engine.Frame();
		Assert.True(done(), "still " + gsc.state + " after " + max + " frames");
	}

	void To(S state, int max = 900) => Until(() => gsc.state == state, max);

	// The clear flow runs to the animation, which is skipped, until the result's buttons are up.
	void ToResult()
	{
		To(S.CLEAR_EFFECT);
		Click("BtnSkip");
		To(S.RESULT);
	}

	/// <summary>
	/// A dialog counts as open once its scale reaches 1, its opening animation done.
	/// </summary>
	void Opens(string dialog) => Until(() => GameObject.Find(dialog)?.transform.localScale.x >= 1f);

	void ToMenu(int times = 1) => Until(() => Loads("TopMenu") == times);

	/// <summary>
	/// The line ending after the name keeps "[scene] sc1" from matching a longer scene name.
	/// </summary>
	int Loads(string scene) => Regex.Matches(Log, Regex.Escape("[scene] " + scene) + "\r?\n").Count;

	static void Click(string name)
	{
		// The button must be listed on Show()'s "buttons: " line before it is clicked.
		Assert.Contains(name, Host.Show().Split('\n').First(l => l.StartsWith("buttons: ")).Substring(9).Trim().Split(", "));
		Host.Click(name);
	}

	// The text of NAME, or of the result dialog's result_NAME_text; null when not shown.
	static string T(string name) => (GameObject.Find(name) ?? GameObject.Find("result_" + name + "_text"))?.GetComponent<Text>()?.text;

	static void Texts(string expected, params string[] names) => Assert.Equal(expected, string.Join("|", names.Select(T)));

	/// <summary>
	/// One "1" or "0" per result field, by whether its new-record label is shown.
	/// </summary>
	static string News() => string.Concat(new[] { "total_score", "clear_time", "distance" }.Select(n => On("result_" + n + "_new_label") ? "1" : "0"));

	static bool On(string name) => GameObject.Find(name) != null;

	static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

	[Fact]
	public void HudShowsTimeCoinsLivesButtonsSpeedMapJumpAndCountdowns()
	{
		Load(run: true);
		Text count = Get<Text>("TextCountDownStart");
		// The countdown shows 3 after 2 frames, 2 after 92 and 1 after 152, one number per second.
		foreach (var (frames, text) in new[] { (2, "3"), (90, "2"), (60, "1") }) {
			Engine.Frames(frames);
			Assert.Equal(text, count.text);
		}
		Assert.InRange(count.color.a, 0.3f, 0.7f);	// 1 s a number, fading out
		To(S.PLAYING);
		Assert.Equal("GO!", count.text);

		Host.Run("down Z");
		Host.Run("down X");
		Engine.Frame();
		// The pushed images show only while their keys are held.
		Assert.True(On("BtnDashPush") && On("BtnJumpPush"));
		Host.Run("up X");
		Engine.Frames(60);
		Assert.True(On("BtnDashPush"));
		Assert.False(On("BtnJumpPush"));
		Host.Run("up Z");
		Engine.Frame();
		Assert.False(On("BtnDashPush"));

		Slider map = Get<Slider>("MapBar");
		RectTransform star = Get<Image>("MapBarStar").rectTransform;
		float before = star.anchoredPosition.x;
		Engine.Frames(30);
		// The map bar is the player's x over 480 and the star sits at 300 times that value.
		Assert.Equal(GameObject.Find("PlayerTop").transform.position.x / 480f, map.value, 3);
		Assert.Equal(300f * map.value, star.anchoredPosition.x, 3);
		Assert.True(star.anchoredPosition.x > before && before > 0);

		// From here the test sets what the player and the items would.
		Get<PlayerCtrlNew>("PlayerTop").enabled = false;
		Slider speed = Get<Slider>("DashBar");
		Image fill = Get<Image>("Fill");
		// These values test the HUD's formatting: 75.5 s shows 01|15|50, coin counts keep four
		// digits with 10000 shown as 9999, and FlyingDist 10 shows 003.33.
		gsc.playTimer = 75.5f; gsc.CoinG = 12; gsc.CoinS = 9998; gsc.CoinC = 10000; gsc.Speed = 45; gsc.FlyingDist = 10; gsc.Life = 2;
		Engine.Frame();
		Texts("01|15|50", "Minute", "Second", "MiriSecond");
		Texts("0012|9998|9999", "LabelCoinGold", "LabelCoinSilver", "LabelCoinBronze");
		Assert.Equal("003.33", T("Distance"));
		// A speed of 45 fills the bar to 0.45, and the fill goes from yellow toward green.
		Assert.Equal(0.45f, speed.value, 4);
		Assert.Equal(0.5f, fill.color.r, 2);	// half way from yellow (0.3) to green (0.6)
		Assert.True(fill.color.g > 0.9f && fill.color.b < 0.05f);
		// Two lives show Life0 and Life1 and the empty third slot.
		Assert.True(On("Life0") && On("Life1") && !On("Life2") && On("LifeEmpty2"));

		// Speed 150 caps the bar at 1 and turns the fill blue; FlyingDist 5000 caps the distance
		// at 999.99.
		gsc.CoinS = 9999; gsc.Speed = 150; gsc.FlyingDist = 5000; gsc.Life = 1;
		Engine.Frame();
		Assert.Equal("9999", T("LabelCoinSilver"));
		Assert.Equal("999.99", T("Distance"));
		Assert.Equal(1f, speed.value);
		Assert.Equal((0f, 0f, 1f), (fill.color.r, fill.color.g, fill.color.b));
		Assert.True(On("Life0") && !On("Life1"));

		// The restart countdown splits "2.50" into 2 and 50; with two lives the label speaks of a
		// restart, with one of the game over.
		gsc.ReverseFlg = true; gsc.ReStartCount = "2.50"; gsc.Life = 2;
		Engine.Frame();
		Texts("再スタートまで|2|50", "LabelReStart", "TextCountDownReStartSecond", "TextCountDownReStartMiriSecond");
		gsc.Life = 1;
		Engine.Frame();
		Assert.Equal("ゲームオーバーまで", T("LabelReStart"));
		gsc.ReverseFlg = false;
		Engine.Frame();
		Assert.False(On("CountDownReStart"));
	}

	[Fact]
	public void PauseStopsTimeAndGivesUpOrGoesOn()
	{
		Load(run: true);
		// Pause outside PLAYING does nothing: the state stays NONE and time runs on.
		Host.Run("pause");
		Engine.Frame();
		Assert.Equal((S.NONE, 1f, 0), (gsc.state, Time.timeScale, Engine.Errors.Count));
		gsc.state = S.PLAYING;
		Host.Run("pause");
		Assert.Equal((S.PAUSE, 0f), (gsc.state, Time.timeScale));
		Opens("PauseDialog");
		Assert.Equal("ギブアップしますか？.", T("LabelPause"));
		Click("BtnGiveUpCancel");
		To(S.PLAYING);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(gsc.GiveUpFlg);
		Assert.DoesNotContain("PauseDialog", Host.Show());

		Click("BtnPause");
		Assert.Equal((S.PAUSE, 0f), (gsc.state, Time.timeScale));
		Opens("PauseDialog");
		Assert.Equal("ギブアップしますか？", T("LabelPause"));
		Click("BtnGiveUp");
		// Giving up ends in TopMenu with time running again.
		ToMenu();
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void ARunToTheGoalShowsTheResultWithRanksAndRetriesOrLeaves()
	{
		string uid = Serve();
		string rival = HttpConnectorTests.Register(server, "あ");
		var http = new GameObject("net").AddComponent<HttpConnector>();
		string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		Func<string, (string, string)> enc = k => (k.Split('=')[0], "abcde" + http.EncryptRJ128(now, "", k.Split('=')[1]) + "fghij");
		// A rival with 99999 points is posted first, so this run ranks second on total.
		Post("c_my_rank/point_update", ("uid", rival.Remove(rival.Length - 10)), enc("stg_type=1"), enc("tp=99999"), enc("ctt=00:01:00"), enc("jd=0.5"), enc("mg=0"));

		Load(run: true);
		To(S.PLAYING, 300);
		Host.Run("down Z");
		To(S.CLEAR);
		ToResult();
		// The reply's first three numbers are the ranks and the last three the new-record flags.
		Assert.Contains("POST /runner_2016/c_my_rank/point_update -> 2-2-1-1-1-1", Served);
		Assert.Equal("コース1 クリア！", T("LabelResultTitle"));
		// Time scores 50000 less 100 per whole second; jump is floor(FlyingDist × 100 / 3) / 10 in
		// integers. With 95.7 s the time score is 40500.
		int time = 50000 - (int)Math.Floor(gsc.playTimer) * 100, jump = (int)Math.Floor(gsc.FlyingDist * 100 / 3) / 10;
		// Gold, silver and bronze are worth 30, 20 and 10 each, a life 100; the coin count shown
		// is total / 1000.
		int total = time + gsc.CoinG * 30 + gsc.CoinS * 20 + gsc.CoinC * 10 + gsc.Life * 100 + jump;
		Assert.True(gsc.Life == 3 && gsc.CoinG > 0 && jump > 0);
		Texts(string.Join("|", time, gsc.CoinG * 30, gsc.CoinS * 20, gsc.CoinC * 10, gsc.Life * 100, jump, total, total / 1000), "clear_time_score",
			"coin_gold_score", "coin_silver_score", "coin_bronze_score", "life_score", "distance_score", "total_score", "get_coin_score");
		Texts("2|2|1", "total_ranking", "time_ranking", "distance_ranking");
		Assert.Equal("111", News());
		Assert.Contains("\"user_name\":\"ゆき\",\"point\":\"" + total + "\"", Post("c_my_rank/ranking_list", ("uid", uid), ("stg_type", "1"), ("rank_type", "1")));

		Click("BtnRetry");
		Until(() => Loads("sc1") == 2);
		// The retry used one stamina, 5 down to 4.
		Assert.Equal("{\"befor_stamina\":4}", Post("c_user_stamina", ("uid", uid)));
		Grab(false);
		Clear(time: 300f, g: 1);
		ToResult();
		// A 300 s run with one gold coin sets no record.
		Assert.Equal("000", News());
		Click("BtnMenu");
		ToMenu();
	}

	[Fact]
	public void NoNetworkAtTheClearOpensItsDialogWhoseRetryGoesOn()
	{
		Serve();
		Load();
		Net(false);
		Clear();
		To(S.ERROR_NETWORK);
		Opens("ErrorNetworkDialog");
		Assert.Equal("通信できませんでした", T("LabelErrorNetwork"));
		Assert.DoesNotContain("point_update", Served);
		Net(true);
		Click("BtnErrorNetworkRetry");
		ToResult();
		Assert.Contains("point_update -> 1-1-1-1-1-1", Served);
		Assert.Equal("1", T("total_ranking"));
		Click("BtnWatchAd");
		ToMenu();
		Assert.Equal(1, PlayerPrefs.GetInt("watchAdFlg", 0));
	}

	[Fact]
	public void AStoryGameOverShowsTheLabelsReportsAndOffersRetry()
	{
		string uid = Serve();
		Load(run: true);
		To(S.PLAYING, 300);
		gsc.Life = 1;
		Get<PlayerCtrlNew>("PlayerTop").PlayerReStart();
		Assert.Equal((S.GAMEOVER, 0), (gsc.state, gsc.Life));
		Engine.Frame();
		Assert.Equal("GAMEOVER", string.Concat(Enumerable.Range(0, 8).Select(i => T("LabelGameOver" + i))));
		Assert.True(On("GameOverBackground"));
		Assert.DoesNotContain("c_game_over", Served);
		To(S.GAMEOVER_WAIT, 130);
		Opens("GameOverDialog");
		Assert.Contains("POST /runner_2016/c_game_over -> OK", Served);
		Assert.Contains("POST /runner_2016/c_user_stamina -> {\"befor_stamina\":5}", Served);
		Assert.Equal("もう一度挑戦しますか？", T("LabelRetry"));
		Click("BtnGameOverRetry");
		Until(() => Loads("sc1") == 2);
		Assert.Equal("{\"befor_stamina\":4}", Post("c_user_stamina", ("uid", uid)));
	}

	[Fact]
	public void ScoresFloorTheTimeAndCapCoinsAndJump()
	{
		string uid = Serve();
		Load();
		gsc.FlyingDist = 5000; gsc.Life = 2;
		// 612.5 s shows 10:12.50 and scores 0 rather than 50000 - 61200; 10000 silver counts as
		// 9999.
		Clear(time: 612.5f, g: 7, s: 10000, c: 9999);
		ToResult();
		Texts("10|12|50|0", "minute", "second", "mirisecond", "clear_time_score");
		Texts("7|210|9999|199980|9999|99990|2/3|200", "coin_gold", "coin_gold_score", "coin_silver", "coin_silver_score", "coin_bronze", "coin_bronze_score", "life", "life_score");
		// FlyingDist 5000 caps at 999.99 and 9999 points, so the total is 210 + 199980 + 99990 +
		// 200 + 9999 = 310379.
		Texts("999.99|9999|310379|310", "distance", "distance_score", "total_score", "get_coin_score");
		Assert.Contains("\"point\":\"310379\"", Post("c_my_rank/ranking_list", ("uid", uid), ("stg_type", "1"), ("rank_type", "1")));
	}

	[Fact]
	public void ACappedGoldCountScores9999TimesItsRate()
	{
		Serve();
		Load();
		Clear(g: 12000);
		ToResult();
		// 12000 gold counts as 9999, and the total adds the 40500 time score and three lives' 300.
		Texts("9999|299970|" + (40500 + 299970 + 300), "coin_gold", "coin_gold_score", "total_score");
		Click("BtnShare");
		Until(() => Log.Contains("Share: "));
		Assert.Contains("[screenshot] ", Log);
		Assert.Contains("に参戦中！", Log);
	}

	[Fact]
	public void TheRankAnswerTakesThreeOrSixNumbersOnly()
	{
		Fake();
		// A three-number reply gives ranks without new records; a six-number reply also sets the
		// flags from its last three.
		foreach (var (reply, ranks, news) in new[] { ("4-5-6", "4|5|6", "000"), ("7-8-9-1-0-1", "7|8|9", "101") }) {
			answers["c_my_rank/point_update"] = reply;
			Load();
			Clear();
			ToResult();
			Texts(ranks, "total_ranking", "time_ranking", "distance_ranking");
			Assert.Equal(news, News());
		}
		// Non-numeric replies or other counts of numbers go to ERROR_CHEAT without showing ranks.
		foreach (string reply in new[] { "1-x-3", "1-2", "1-2-3-4", "1-2-3-4-5-6-7" }) {
			answers["c_my_rank/point_update"] = reply;
			Load();
			Clear();
			To(S.ERROR_CHEAT);
			Opens("ErrorCheatDialog");
			Assert.Equal("不正なデータが送信されました", T("LabelErrorCheat"));
			Assert.Null(T("total_ranking"));
		}
		// A debug build shows the error code, the reply and the user id instead of the plain
		// message.
		Debug.isDebugBuild = true;
		Load();
		Clear();
		To(S.ERROR_CHEAT);
		Assert.Equal("E3 :ServRes=1-2-3-4-5-6-7 :UserID=42", T("LabelErrorCheat"));
	}

	[Fact]
	public void EachServerStateHasItsBranch()
	{
		Fake();
		// Each case overrides one path's reply, ends the run by clear or game over and expects its
		// dialog, text and menu button; BAN shows no dialog.
		var cases = new[] {
			("c_server_time", "NG", false, "ErrorCheatDialog", "BtnErrorCheatMenu", "不正なデータが送信されました"),
			("c_my_rank/point_update", "{\"maintenance_flag\":1}", false, "MaintenanceDialog", "BtnMaintenanceMenu", "メンテナンス中です"),
			("c_user_stamina", "{\"befor_stamina\":0}", true, "StaminaZeroDialog", "BtnStaminaZeroMenu", "スタミナがありません"),
			("c_user_stamina", "{\"befor_stamina\":\"x\"}", true, "ErrorAccessDialog", "BtnErrorAccessMenu", "サーバーに接続できませんでした"),
			("c_user_stamina", "BAN", false, null, null, null) };
		int menus = 0;
		foreach (var (path, reply, over, dialog, button, text) in cases) {
			Defaults();
			answers[path] = reply;
			Load();
			if (over) Over();
			else Clear();
			if (dialog != null) {
				Opens(dialog);
				Assert.Contains(text, Host.Show());
				Assert.Equal(0, PlayerPrefs.GetInt("ban_user", 0));
				Click(button);
			}
			// The log keeps earlier loads, so each case waits for one more TopMenu load than the
			// last.
			ToMenu(++menus);
		}
		// Only the BAN reply marks the user as banned.
		Assert.Equal(1, PlayerPrefs.GetInt("ban_user", 0));
	}

	[Fact]
	public void AResultIsRefusedWithoutAllCheckpointsOrAUser()
	{
		string uid = Serve();
		Debug.isDebugBuild = true;
		Load();
		Clear(cps: 3);
		To(S.ERROR_CHEAT);
		// The debug text lists each checkpoint's flag, cp4=0 here, the server time and the uid.
		Assert.Matches("^CHEAT:1:cp1=1:cp2=1:cp3=1:cp4=0:sTime=[-0-9 :]{19}:" + uid + "$", T("LabelErrorCheat"));
		Debug.isDebugBuild = false;
		// The cached user id is cleared through reflection, so the empty stored id takes effect.
		typeof(UIController).GetNestedType("UserData", System.Reflection.BindingFlags.NonPublic).GetField("Id").SetValue(null, null);
		PlayerPrefs.SetString("user_id", "");
		Load();
		Clear();
		To(S.ERROR_CHEAT);
		Opens("ErrorCheatDialog");
		Assert.Equal("不正なエラーが発生しました", T("LabelErrorCheat"));
		// Without a user the server time is still fetched, but no result is posted.
		Assert.Contains("c_server_time", Served);
		Assert.DoesNotContain("point_update", Served);
	}

	[Fact]
	public void TheNetworkRetryAfterAGameOverReturnsToItsFlow()
	{
		Serve();
		Load();
		Net(false);
		Over();
		To(S.ERROR_NETWORK);
		Opens("ErrorNetworkDialog");
		Assert.DoesNotContain("c_game_over", Served);
		Net(true);
		// The retry sends the game over report and returns to GAMEOVER_WAIT with its dialog.
		Click("BtnErrorNetworkRetry");
		Opens("GameOverDialog");
		Assert.Equal(S.GAMEOVER_WAIT, gsc.state);
		Assert.Contains("c_game_over -> OK", Served);
		Click("BtnGameOverMenu");
		ToMenu();
	}

	[Fact]
	public void TheAccessRetryAfterAGameOverReturnsToItsFlow()
	{
		Fake();
		answers["c_user_stamina"] = "{\"befor_stamina\":\"x\"}";
		Load();
		Over();
		Opens("ErrorAccessDialog");
		// A valid stamina reply is restored before the retry, so it can reach the game over
		// dialog.
		Defaults();
		Click("BtnErrorAccessRetry");
		Opens("GameOverDialog");
		Assert.Equal(S.GAMEOVER_WAIT, gsc.state);
	}
}
