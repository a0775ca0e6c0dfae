/*
 * Drives the TopMenu scene through host commands (clicks, typing, holds, waits) and checks the
 * printed screen, the captured log and PlayerPrefs: title buttons, privacy consent, registration,
 * name checks, links and the ranking panel. Setup has to come before Launch, because the prefs and
 * GAME_SERVER_URL are read when the scene loads. The server is either a real GameServer, filled
 * through User and Post, or a FakeServer that returns fixed bodies per path. Dispose stops
 * whichever server was started and then resets the world.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class TopMenuTests : World, IDisposable
{
	GameServer server;
	FakeServer fake;

	/// <summary>
	/// Re-implementing IDisposable makes this the method xUnit calls. It stops both servers (either
	/// may be null) and then runs World.Dispose, which resets the engine and deletes the prefs
	/// folder.
	/// </summary>
	void IDisposable.Dispose()
	{
		server?.Stop();
		fake?.Stop();
		Dispose();
	}

	// Registers scenes, optionally agrees to the privacy policy and starts the server (before the scene loads).
	void Setup(bool agreed = true, bool serve = true)
	{
		Host.RegisterScenes();
		// These are the same two values the agree button stores, as the consent test checks, so
		// the scene opens as if consent was already given.
		if (agreed) { PlayerPrefs.SetInt("PrivacyPolicy", 1); PlayerPrefs.SetInt("result_version", 1000000); }
		if (serve) { server = GameServer.Start(); Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl); }
	}

	/// <summary>
	/// Reloads TopMenu on every call, so prefs or versions changed between launches are read again.
	/// </summary>
	static void Launch() { Engine.LoadScene("TopMenu"); Host.Run("wait 1"); }

	static void Run(params string[] lines) { foreach (string l in lines) Host.Run(l); }

	static string Screen => Host.Show();

	/// <summary>
	/// Takes the text after the 6-character "open: " prefix, splits it on ", " and matches whole
	/// panel names. First throws if the screen has no such line.
	/// </summary>
	static bool IsOpen(string panel) => Screen.Split('\n').First(l => l.StartsWith("open: ")).Substring(6).Trim().Split(", ").Contains(panel);

	/// <summary>
	/// Counts matching lines, not occurrences: the log gets one line per scene load or opened
	/// address.
	/// </summary>
	static int Count(string text, string part) => text.Split('\n').Count(l => l.Contains(part));

	string Log => output.ToString();

	// Registers NAME on the server (and as this device's user when mine).
	string User(string name, bool mine = false)
	{
		// With mine set, the full id is stored as user_id, which the scene sends as this device's
		// user.
		string id = HttpConnectorTests.Register(server, name);
		if (mine) PlayerPrefs.SetString("user_id", id);
		return id;
	}

	// Posts an encrypted result as the result screen does (before the scene loads: the helper object goes with it).
	void Post(string id, string stg, long tp, string ctt = "01:00:00", string jd = "1.0", string mg = "0")
	{
		var http = new GameObject("net").AddComponent<HttpConnector>();
		string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		// Each value is encrypted with the time string and an empty second argument, then wrapped
		// in five fixed characters on each side.
		Func<string, string> enc = v => "abcde" + http.EncryptRJ128(time, "", v) + "fghij";
		var form = new FormUrlEncodedContent(new Dictionary<string, string> {
			{ "uid", id.Remove(id.Length - 10) }, { "stg_type", enc(stg) }, { "tp", enc("" + tp) }, { "ctt", enc(ctt) }, { "jd", enc(jd) }, { "mg", enc(mg) } });
		string answer = new HttpClient().PostAsync(server.BaseUrl + "/runner_2016/c_my_rank/point_update", form).Result.Content.ReadAsStringAsync().Result;
		// Any answer containing "NG" fails the test at once.
		Assert.DoesNotContain("NG", answer);
	}

	const string Grid = "Canvas/ranking_panel/ranking_scroll_view/ranking_grid/";

	[Fact]
	public void TitleButtonsStartTheFirstCourse()
	{
		Setup(serve: false);
		Launch();
		Assert.Equal(60, Application.targetFrameRate);
		Run("hold mainCheck 100");
		Assert.Contains("text Canvas/top/mainCheck/count: 100", Screen);
		// The gauge fills as hold count over 180, so 100 frames gives 100/180 ≈ 0.556; holding for
		// 180 starts sc1.
		Assert.Equal(100 / 180f, GameObject.Find("gauge").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);
		Run("wait 1");
		Assert.Contains("mainCheck/count: 0", Screen);
		Assert.DoesNotContain("[scene] sc1", Log);
		Run("hold mainCheck 180");
		Assert.Equal("sc1", Application.loadedLevelName);
		Launch();
		Run("click StageStart", "wait 2");
		// Both ways into sc1 add to the log, so two loads are expected.
		Assert.Equal(2, Count(Log, "[scene] sc1"));
	}

	[Fact]
	public void PrivacyConsentIsAskedUntilAgreed()
	{
		Setup(agreed: false, serve: false);
		Launch();
		Assert.True(IsOpen("privacy_panel") && IsOpen("mask_panel"));
		Run("click privacy_agree_button");
		Assert.Equal(1, PlayerPrefs.GetInt("PrivacyPolicy", -1));
		Assert.Equal(1000000, PlayerPrefs.GetInt("result_version", 0));
		Launch();
		Assert.False(IsOpen("privacy_panel") || IsOpen("mask_panel"));
		// Clearing the prefs removes the consent, so the next launch asks again.
		PlayerPrefs.DeleteAll();
		Launch();
		Run("click privacy_exit_button");
		Assert.True(Application.quit);
		Assert.Contains("[quit]", Log);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void RegistrationStoresTheUserAndShowsTheStamina()
	{
		Setup();
		Launch();
		Assert.False(IsOpen("footer"));
		Run("click button_regist", "type NameInput ゆき", "click regist_check_button");
		Assert.Contains("regist_call_back_panel/GetName: ゆき", Screen);
		Run("click regist_submit_button", "wait 5");
		// The second page's submit stores the server's id, registers, and TopMenu loads a second
		// time.
		Assert.Matches("^10001[0-9a-z]{10}$", PlayerPrefs.GetString("user_id", ""));
		Assert.Equal(2, Count(Log, "[scene] TopMenu"));
		Assert.Contains("text Canvas/footer/stamina: 5", Screen);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void RankingShowsRowsOwnRankAndClosesClean()
	{
		Setup();
		string me = User("ゆき", true);
		Post(me, "1", 1234);
		// The others score 9000, 8000, 7000 and 500, which puts 1234 fourth: row 3 and rank 4.
		foreach (var (name, tp) in new[] { ("あ", 9000L), ("い", 8000L), ("う", 7000L), ("え", 500L) }) Post(User(name), "1", tp);
		Launch();
		Run("click button_stage_ranking1", "wait 5");
		string s = Screen;
		Assert.Contains("ranking_panel/Ranking: コース1 ランキング", s);
		Assert.Contains("ranking_panel/time_label: クリアタイム", s);
		Assert.Contains(Grid + "RankingData_0/UserName: あ さん", s);
		Assert.Contains(Grid + "RankingData_0/UserScore: 9,000 Pt", s);
		Assert.DoesNotContain(Grid + "RankingData_0/UserRank", s);
		Assert.Contains(Grid + "RankingData_3/UserRank: 4位 \n", s.Replace("\r", ""));
		Assert.Contains(Grid + "RankingData_3/UserName: ゆき さん", s);
		Assert.Contains(Grid + "RankingData_4/UserScore: 500 Pt", s);
		Assert.Contains("player_data/PlayerName: ゆき", s);
		Assert.Contains("player_data/PlayerRankNow: 4 位", s);
		// 7000 for third place minus 1234 gives 5,766 points to the next rank.
		Assert.Contains("player_data/PlayerNextPoint: 5,766 Pt", s);
		Run("click ranking_close_button", "wait 1");
		Assert.False(IsOpen("ranking_panel"));
		// Closing removes every row object except RankingData_0.
		Assert.Equal(new[] { "RankingData_0" }, Engine.AllObjects().Select(g => g.name).Where(n => n.StartsWith("RankingData_")));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LinksOpenTheServersAddressesAndSelectCourses()
	{
		Setup();
		string me = User("ゆき", true);
		Launch();
		// Two clicks open the blog address only once.
		Run("click button_web", "click button_web", "wait 5");
		Assert.Equal(1, Count(Log, "[open url] " + server.BaseUrl + "/runner_2016/link/blog"));
		Run("click button_support", "wait 5");
		// The faq address carries the same 10-character-shorter id that Post sends as uid.
		Assert.Contains("[open url] " + server.BaseUrl + "/runner_2016/link/faq?uid=" + me.Remove(me.Length - 10), Log);
		Run("click button_stage_select2");
		Assert.Equal("2", PlayerPrefs.GetString("stg_type", ""));
		Assert.True(IsOpen("stage_panel"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void NameCheckTakesKanaAndAsciiOnly()
	{
		Setup(serve: false);
		Launch();
		Run("click button_regist");
		// Hiragana with the long mark, katakana, ASCII letters and digits, and mixes of these
		// pass.
		foreach (string good in new[] { "ひらがなー", "カタカナ", "Yuki2016", "ゆきYUKIユキ" }) {
			Run("type NameInput " + good, "click regist_check_button");
			Assert.True(IsOpen("regist_call_back_panel"), good);
			Assert.Contains("GetName: " + good, Screen);
			Assert.DoesNotContain("errorText", Screen);
			Run("click regist_back_button");
		}
		// Empty input, a symbol, kanji, kanji mixed with kana, and a space each keep the check
		// panel closed. The back button isn't needed because the panel never opens.
		foreach (string bad in new[] { "", "yuki!", "雪", "ゆき雪", "ゆき yuki" }) {
			Run("type NameInput " + bad, "click regist_check_button");
			Assert.False(IsOpen("regist_call_back_panel"), bad);
			Assert.Contains("regist_panel/errorText: 使えない文字が入力されています", Screen);
		}
	}

	[Fact]
	public void RankingRowsFollowTheTypeAndSayWhenEmpty()
	{
		Setup();
		string me = User("ゆき", true);
		Post(me, "1", 1000, "01:35:20", "3.5");
		// Stage type "100" is the challenge course. Its mg value shows as the distance in the time
		// tab.
		Post(me, "100", 1000, "00:00:00", "2.25", "12.3");
		Launch();
		Run("click button_stage_ranking1", "wait 5", "click ranking_time", "wait 5");
		Assert.Contains(Grid + "RankingData_0/UserScore: 01:35:20", Screen);
		Assert.Contains("time_label: クリアタイム", Screen);
		Run("click ranking_jump", "wait 5");
		// jd is shown with two decimals and a metre unit: 3.5 gives "3.50 m".
		Assert.Contains(Grid + "RankingData_0/UserScore: 3.50 m", Screen);
		Run("click ranking_close_button", "click button_challenge_stage_ranking", "wait 5", "click ranking_time", "wait 5");
		string s = Screen;
		Assert.Contains("ranking_panel/Ranking: チャレンジコース ランキング", s);
		Assert.Contains("time_label: 走行距離", s);
		Assert.Contains(Grid + "RankingData_0/UserScore: 12.30 m", s);
		Run("click ranking_close_button", "click button_stage_ranking3", "wait 5");
		// With no posts, row 0 carries the placeholder name and has no score line.
		Assert.Contains(Grid + "RankingData_0/UserName: データがありません", Screen);
		Assert.DoesNotContain(Grid + "RankingData_0/UserScore", Screen);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PrivacyIsAskedAgainAfterAVersionRise()
	{
		Setup(agreed: false, serve: false);
		SoundManager.Instance.appVersion = "1.0.10";
		Launch();
		Run("click privacy_agree_button");
		Launch();
		Assert.False(IsOpen("privacy_panel") || IsOpen("mask_panel"));
		// Raising the app version from 1.0.10 to 1.1.0 opens consent again even though it was
		// agreed.
		SoundManager.Instance.appVersion = "1.1.0";
		Launch();
		Assert.True(IsOpen("privacy_panel") && IsOpen("mask_panel"));
	}

	[Fact]
	public void UnknownUserAtTheRankingsGetsTheErrorBackPanel()
	{
		Setup();
		// The server doesn't know this id, so the ranking request leads to the error panel instead
		// of the ranking.
		PlayerPrefs.SetString("user_id", "99999abcdefghij");
		Launch();
		Run("click button_stage_ranking1", "wait 5");
		Assert.True(IsOpen("error_back_panel"));
		Assert.False(IsOpen("ranking_panel"));
		Assert.DoesNotContain("StageStart", Screen);
	}

	[Fact]
	public void RankingsOpenAgainAfterAFailedRequest()
	{
		Setup();
		string me = User("ゆき", true);
		Post(me, "1", 1234);
		// Binds a free loopback port and closes it at once, so the URL points at a port nobody
		// listens on.
		var closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port);
		closed.Stop();
		Launch();
		Run("click button_stage_ranking1", "wait 5");
		Assert.Contains(Grid + "RankingData_0/UserName: データがありません", Screen);
		// The variable changes without a relaunch, and the next click is expected to reach the
		// real server and show the posted row.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
		Run("click button_stage_ranking1", "wait 5");
		Assert.Contains(Grid + "RankingData_0/UserName: ゆき さん", Screen);
		Assert.Contains(Grid + "RankingData_0/UserScore: 1,234 Pt", Screen);
	}

	[Fact]
	public void RankingsOpenAgainAfterAnNgAMaintenanceFlagOrABadRow()
	{
		Setup(serve: false);
		fake = new FakeServer();
		// Answers the stamina request made at launch.
		fake.answers["c_user_stamina"] = "{\"befor_stamina\":3}";
		PlayerPrefs.SetString("user_id", "42abcdefghij");
		Launch();
		// next_rank_need_point is not a number in any of these answers.
		string me = "{\"my_name\":\"ゆき\",\"my_rank\":\"1\",\"next_rank_need_point\":\"XXX\"}";
		int point = 1000;
		// Three failing answers: "NG", a maintenance flag, and a list whose first rank is "-".
		// After each one, the panel is closed if it opened.
		foreach (string bad in new[] { "NG", "ranking_maintenance_flag", "[{\"rank\":\"-\",\"user_name\":\"あ\",\"point\":\"1\"}," + me + "]" }) {
			fake.answers["c_my_rank/ranking_list"] = bad;
			Run("click button_stage_ranking1", "wait 5");
			if (IsOpen("ranking_panel")) Run("click ranking_close_button");
			// Each good answer raises the point, so the scores shown are 1,001, 1,002 and 1,003
			// Pt.
			fake.answers["c_my_rank/ranking_list"] = "[{\"rank\":\"1\",\"user_name\":\"あ\",\"point\":\"" + ++point + "\"}," + me + "]";
			Run("click button_stage_ranking1", "wait 5");
			Assert.Contains(Grid + "RankingData_0/UserScore: " + point.ToString("#,##0") + " Pt", Screen);
			Run("click ranking_close_button");
		}
	}
}
