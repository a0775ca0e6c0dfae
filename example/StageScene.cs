// The host's stand-in for Unity's scene files of the stages: sc1-sc4 (story) and sc5/scrand (challenge), built in code as the scripts expect them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class StageScene
{
	const int Terrain = 8;		// "Terrain2D" in LayerMask.Names
	static GameSystemController gsc;
	static GameObject player;

	// Story course: ground tops stepping down (axis-aligned boxes: no steps up), x from -20 to 700, a pit at 385-390, goal at 480.
	static readonly (float x0, float x1, float top)[] StoryGround = { (-20, 120, 0), (120, 240, -2), (240, 360, -4), (360, 385, -9), (390, 700, -9) };
	static float Top(float x) => StoryGround.First(s => x < s.x1).top;

	public static void BuildStory()
	{
		Common();
		var pc = player.AddComponent<PlayerCtrlNew>();
		player.AddComponent<triCheck>().gameobjTop = player;
		pc.coinPart = Fx("coinPart");
		GameObject cv = Ui(pc.SpeedUpButtonDown, pc.SpeedUpButtonUp, pc.JumpButtonDown, pc.JumpButtonUp);
		pc.smahoImg = cv.transform.Find("sumahoImg").GetComponent<Image>();

		foreach (var s in StoryGround) Ground(s.x0, s.x1, s.top);
		var all = Host.Obj("CheckPointAll");
		float[] cps = { 40, 170, 300, 420 };
		for (int i = 0; i < 4; i++) CheckPoint(all, i, cps[i], Top(cps[i]) + 0.4f);
		Host.Obj("goalPointP", all, 480, Top(480) + 0.4f);
		Trig("Goal", all, 480, Top(480), 8, 30, "GoalTag");
		Trig("DeadZone", null, 340, -60, 900, 20, "Groundt");

		// The only terrainTag object: a low wall below a drop. A coasting player lands before it and sticks (2 s: restart); a dashing
		// one flies over it and the pit after it.
		var wall = Host.Obj("Wall", null, 369, -8.25f);
		wall.layer = Terrain; wall.tag = "terrainTag";
		Host.Box(wall, 2, 1.5f);
		Host.Box(wall, 2.2f, 1.7f, true);

		// Coins on the route (y of the player's centre), and a row 3 higher that only the magnet reaches. Items lie before drops,
		// where a fast player is still on the ground.
		foreach (var (n, x, dy) in new[] { ("coinb", 20f, 0f), ("coinb", 24, 0), ("coinb", 28, 0), ("coins", 50, 0), ("coins", 54, 0), ("coing", 60, 0),
			("coinb", 112, 3), ("coins", 115, 3), ("coing", 118, 3), ("coinb", 430, 0), ("coins", 434, 0) })
			Coin(n, x, Top(x) + 0.4f + dy);
		Coin("coin4pDummy", 0, -500);		// OutOfScrChk's template: active (found by name), far from everything

		Trig("ItemMagnet", null, 108, Top(108) + 0.4f, 1.3f, 1.3f).AddComponent<magSet>().eff = Fx("MagnetEff");
		Trig("ItemNegi", null, 224, Top(224) + 0.4f, 1.3f, 1.3f).AddComponent<negiSet>().eff = Fx("NegiEff");
		GameObject magic = Fx("MagicEff");
		for (int i = 0; i < 3; i++) Host.Obj("OutOfScr" + i, null, 229 + 4 * i, Top(229) + 0.4f).AddComponent<OutOfScrChk>().effObj = magic;

		// Icicle high enough to hit a player coasting at 5 when it falls 8 before him; snowball 2.5 above the ground.
		var tu = Host.Obj("turara", null, 70, 13);
		var t = tu.AddComponent<turaraCtrl>();
		t.tuanm = tu.AddComponent<Animator>();
		tu.AddComponent<Rigidbody2D>().isKinematic = true;
		Host.Box(tu, 0.6f, 2, true);
		t.ON_DIST = 8; t.turaraPar = Fx("turaraPar");
		var yd = Host.Obj("yukidama", null, 200, Top(200) + 3);
		yd.AddComponent<Rigidbody2D>().isKinematic = true;
		Host.Box(yd, 1, 1);
		yd.AddComponent<yukiDamaCtrl>().darumaPar = Fx("darumaPar");
	}

	public static void BuildChallenge()
	{
		Common();
		var pr = player.AddComponent<PlayerRand>();
		player.AddComponent<RtriCheck>().gameobjTop = player;
		pr.coinPart = Fx("coinPart");
		GameObject cv = Ui(pr.SpeedUpButtonDown, pr.SpeedUpButtonUp, pr.JumpButtonDown, pr.JumpButtonUp);
		pr.smahoImg = cv.transform.Find("sumahoImg").GetComponent<Image>();
		pr.pltext = Host.Label("TextSpeed", cv);
		pr.distext = Host.Label("TextPlayerDistance", cv);
		var all = Host.Obj("CheckPointAll");
		for (int i = 0; i < 3; i++) CheckPoint(all, i, 3 + 3 * i, 0.4f);

		var target = Host.Obj("mapTarget", null, 10, 0.4f);		// kept 10 ahead of the player
		target.AddComponent<playerPosCheck>().pobj = player;
		var mc = Host.Obj("mapCreate").AddComponent<mapCreate>();
		mc.targetObj = target;
		mc.coinObjB = RCoin("coinb"); mc.coinObjS = RCoin("coins"); mc.coinObjG = RCoin("coing");
		// 19 pieces in mapCreate's order; each surface runs from (0,0) to its obj_end_pos: flat, steps down, a drop, islands, steps up (to be jumped).
		float[] upY = { 10, 14, 20, 20 };
		mc.mapObjOrigin = new GameObject[19];
		for (int i = 0; i < 19; i++) {
			if (i < 4) mc.mapObjOrigin[i] = Piece("Track_Normal" + (i + 1), 40, 0, Steps(40, 0, 1));
			else if (i < 7) mc.mapObjOrigin[i] = Piece("Track_Slope" + (i - 3), 40, -20, Steps(40, -20, i - 1));
			else if (i < 11) mc.mapObjOrigin[i] = Piece("Track_Slope" + (i - 3), 80, -20, Steps(80, -20, i - 2));
			else if (i < 13) mc.mapObjOrigin[i] = Piece("Track_Jump" + (i - 10), 40, -20, Steps(40, -20, 2));
			else if (i < 15) mc.mapObjOrigin[i] = Piece("Track_Float" + (i - 12), 40, 0, i == 13
				? new[] { (0f, 16f, 0f), (22f, 40f, 0f) } : new[] { (0f, 10f, 0f), (15f, 25f, 0f), (30f, 40f, 0f) });
			else mc.mapObjOrigin[i] = Piece("Track_Up" + (i - 14), 80, upY[i - 15], Steps(80, upY[i - 15], i - 12));
		}
	}

	// GS, the sound manager, the player's body and children, the camera.
	static void Common()
	{
		gsc = Host.Obj("GameSystemController", Host.Obj("GS")).AddComponent<GameSystemController>();
		Host.SoundPlayer();

		// Resting on the ground at y 0: the centre 0.4 up. One solid box only: a second (trigger) box on the
		// Player-tagged object would count each coin, item and hit twice when both boxes enter in one step.
		player = Host.Obj("PlayerTop", null, 0, 0.4f);
		player.tag = "Player";
		player.AddComponent<Rigidbody2D>().inertia = 2;
		Host.Box(player, 1, 0.8f);
		Host.Obj("Anim", player).AddComponent<Animator>();
		var rev = Host.Obj("RevCheck", player);
		rev.AddComponent<RevCheck>();
		Host.Box(rev, 0.4f, 0.1f, true, 0, 0.44f);		// head: touches the ground only when turned past 145 (RevOn: 135-225)
		var fx = Host.Obj("snoboEff", player);
		fx.AddComponent<snoboEffCtrl>().goldfx = fx.AddComponent<_2dxFX_GoldFX>();

		// targetMove moves the rig; camVib shakes YureCam's local position; the camera is YureCam itself.
		var rig = Host.Obj("Main Camera", null, 8, 4.4f);
		rig.AddComponent<targetMove>();
		var cam = Host.Obj("YureCam", rig);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>().orthographicSize = 10;
		cam.AddComponent<camVib>();
	}

	// UIController with SeSet and HttpConnector, and the CanvasGameUI tree it finds; returns the canvas.
	static GameObject Ui(Action dashDown, Action dashUp, Action jumpDown, Action jumpUp)
	{
		var uo = Host.Obj("UIController");
		var u = uo.AddComponent<UIController>();
		uo.AddComponent<SeSet>();
		uo.AddComponent<HttpConnector>();
		var cv = Host.Obj("CanvasGameUI");
		Labels(Host.Obj("TimeContainer", cv), "Minute", "Second", "MiriSecond");
		Labels(Host.Obj("CoinContainer", cv), "LabelCoinGold", "LabelCoinSilver", "LabelCoinBronze");
		Labels(Host.Obj("RunDistanceContainer", cv), "RunDistance");
		var dist = Host.Obj("DistanceContainer", cv);
		Host.Label("Distance", dist);
		Host.Label("DistanceUnit", dist, "m");
		Host.Img("sumahoImg", cv);
		Host.Img("BtnDashPush", Host.Button("BtnDash", cv, dashDown, dashUp));
		Host.Img("BtnJumpPush", Host.Button("BtnJump", cv, jumpDown, jumpUp));
		Host.Button("BtnPause", cv, () => u.OnClickPause());
		Host.Img("Fill", Host.Obj("DashBarGauge", Host.Obj("DashBar", cv).AddComponent<Slider>().gameObject));
		var frame = Host.Img("MapBarFrame", Host.Obj("MapBar", cv).AddComponent<Slider>().gameObject);
		frame.rectTransform.sizeDelta = new Vector2(300, 20);
		Host.Img("MapBarStar", frame.gameObject);
		Host.Label("TextCountDownStart", Host.Obj("CountDownStart", cv));
		Labels(Host.Obj("CountDownReStart", cv), "LabelReStart", "TextCountDownReStartSecond", "TextCountDownReStartMiriSecond");
		var lives = Host.Obj("LifeContainer", cv);
		u.LifeEmpty = Enumerable.Range(0, 3).Select(i => Host.Img("LifeEmpty" + i, lives).gameObject).ToArray();
		u.Life = Enumerable.Range(0, 3).Select(i => Host.Img("Life" + i, lives).gameObject).ToArray();
		var go = Host.Obj("GameOver", cv);
		Host.Button("BtnSkipGameOver", Host.Img("GameOverBackground", go).gameObject, u.OnClickSkipGameOver);
		for (int i = 0; i < 8; i++) Host.Label("LabelGameOver" + i, go, "GAMEOVER".Substring(i, 1));
		LoadTitle lt = null;
		lt = Host.Button("BtnTitle", cv, () => lt.OnClick()).AddComponent<LoadTitle>();

		// Dialogs that UIController pops open start at scale 0.
		var dc = Host.Obj("DialogContainer", cv);
		Host.Button("BtnSkip", Host.Img("DialogBackground", dc).gameObject, u.OnClickSkipScoreCalc);
		Dialog(dc, "PauseDialog", "LabelPause", "ギブアップしますか？", ("BtnGiveUp", u.OnClickGiveUp), ("BtnGiveUpCancel", u.OnClickGiveUpCancel));
		Dialog(dc, "ErrorNetworkDialog", "LabelErrorNetwork", "通信できませんでした", ("BtnErrorNetworkRetry", u.OnClickErrorNetworkRetry), ("BtnErrorNetworkMenu", u.OnClickErrorNetworkMenu));
		Dialog(dc, "ErrorAccessDialog", "LabelErrorAccess", "サーバーに接続できませんでした", ("BtnErrorAccessRetry", u.OnClickErrorAccessRetry), ("BtnErrorAccessMenu", u.OnClickErrorAccessMenu));
		Dialog(dc, "ErrorCheatDialog", "LabelErrorCheat", "", ("BtnErrorCheatMenu", u.OnClickErrorCheatMenu));
		Dialog(dc, "MaintenanceDialog", "LabelMaintenance", "メンテナンス中です", ("BtnMaintenanceMenu", u.OnClickMaintenanceMenu));
		Dialog(dc, "StaminaZeroDialog", "LabelStaminaZero", "スタミナがありません", ("BtnStaminaZeroMenu", u.OnClickStaminaZeroMenu));
		Dialog(dc, "GameOverDialog", "LabelRetry", "もう一度挑戦しますか？", ("BtnGameOverRetry", u.OnClickGameOverRetry), ("BtnGameOverMenu", u.OnClickGameOverMenu));
		Result(u, dc);
		Host.Img("Fade", dc).gameObject.AddComponent<FadeCtrl>();
		return cv;
	}

	static readonly Dictionary<string, string> ResultLabels = new Dictionary<string, string> {
		["clear_time_label"] = "クリアタイム", ["run_distance_label"] = "走行距離", ["distance_label"] = "飛距離",
		["total_score_label"] = "トータルスコア", ["get_coin_label"] = "獲得コイン", ["total_ranking_label"] = "総合ランキング",
		["time_ranking_label"] = "タイムランキング", ["run_distance_ranking_label"] = "走行距離ランキング", ["distance_ranking_label"] = "飛距離ランキング",
	};

	// The result dialog: every public result_* field of UIController, made in declaration order (containers come before their texts).
	static void Result(UIController u, GameObject dc)
	{
		var rd = Host.Img("ResultDialog", dc);
		u.result_dialog = rd;
		u.result_dialog_dummy = Host.Img("ResultDialogDummy", dc);
		u.result_dialog_dummy.transform.localScale = Vector3.zero;
		u.result_meta_header = Host.Img("ResultMetaHeader", dc);
		u.result_header_container = Host.Obj("ResultHeader", u.result_meta_header.gameObject);
		u.result_title_text = Host.Label("LabelResultTitle", u.result_header_container);
		u.social_button_container = Host.Obj("SocialButtonContainer", rd.gameObject);
		Host.Button("BtnShare", u.social_button_container, u.OnClickSocialShare);
		var buttons = new Dictionary<string, (string, Action)> {
			["result_watch_ad_button"] = ("BtnWatchAd", u.OnClickWatchAd), ["result_retry_button"] = ("BtnRetry", u.OnClickRetry), ["result_menu_button"] = ("BtnMenu", u.OnClickMenu) };
		var made = new Dictionary<string, GameObject>();
		foreach (FieldInfo f in typeof(UIController).GetFields()) {
			string n = f.Name;
			if (!n.StartsWith("result_") || f.GetValue(u) != null) continue;
			GameObject par = rd.gameObject;
			if (n.EndsWith("_text")) {
				string s = n.Substring(0, n.Length - 5);
				par = made.GetValueOrDefault(s + "_container") ?? made.GetValueOrDefault(s.Replace("_score", "") + "_container") ?? made["result_clear_time_container"];
			}
			object v;
			if (buttons.TryGetValue(n, out var b)) v = Host.Button(b.Item1, made["result_footer_container"], b.Item2).GetComponent<Image>();
			else if (f.FieldType == typeof(Text)) v = Host.Label(n, par, ResultLabels.GetValueOrDefault(n.Substring(7), ""));
			else if (f.FieldType == typeof(Image)) v = Host.Img(n, par);
			else v = n.EndsWith("_new_label") ? Host.Label(n, par, "NEW!").gameObject : Host.Obj(n, par);
			made[n] = v as GameObject ?? ((Component)v).gameObject;
			f.SetValue(u, v);
		}
	}

	static void Dialog(GameObject dc, string name, string label, string text, params (string name, Action click)[] buttons)
	{
		var d = Host.Img(name, dc).gameObject;
		d.transform.localScale = Vector3.zero;
		Host.Label(label, d, text);
		foreach (var b in buttons) Host.Button(b.name, d, b.click);
	}

	static void Labels(GameObject parent, params string[] names)
	{
		foreach (string n in names) Host.Label(n, parent);
	}

	// World helpers ==============================================

	static GameObject Fx(string name) => Engine.Prefab(new GameObject(name));

	static GameObject Trig(string name, GameObject parent, float x, float y, float w, float h, string tag = "Untagged")
	{
		var g = Host.Obj(name, parent, x, y);
		g.tag = tag;
		Host.Box(g, w, h, true);
		return g;
	}

	// A static solid box on Terrain2D whose top is at `top`, 10 thick.
	static void Ground(float x0, float x1, float top)
	{
		var g = Host.Obj("Ground", null, (x0 + x1) / 2, top - 5);
		g.layer = Terrain;
		Host.Box(g, x1 - x0, 10);
	}

	static void CheckPoint(GameObject all, int n, float x, float y) =>
		Trig("CheckPoint" + n, all, x, y, 4, 30, "CheckPointTag").AddComponent<rcheckPoinyCtrl>().chknum = n;

	static void Coin(string name, float x, float y)
	{
		var m = Trig(name, null, x, y, 1.3f, 1.3f).AddComponent<MagnetCoin>();
		m.player = player; m.gsCtrl = gsc;
	}

	static GameObject RCoin(string name)
	{
		var g = Engine.Prefab(Host.Obj(name));
		Host.Box(g, 1.3f, 1.3f, true);
		g.AddComponent<rMagnetCoin>();
		return g;
	}

	// n equal steps from top 0 to top ey over ex.
	static IEnumerable<(float, float, float)> Steps(float ex, float ey, int n) =>
		Enumerable.Range(0, n).Select(k => (ex * k / n, ex * (k + 1) / n, n == 1 ? 0 : ey * k / (n - 1)));

	// A track piece template: its boxes on one Terrain2D object, and a dead zone (Groundt) 30 below its lowest point.
	static GameObject Piece(string name, float ex, float ey, IEnumerable<(float x0, float x1, float top)> boxes)
	{
		var g = Engine.Prefab(new GameObject(name));
		g.layer = Terrain;
		foreach (var b in boxes) Host.Box(g, b.x1 - b.x0, 10, false, (b.x0 + b.x1) / 2, b.top - 5);
		Trig("DeadZone", g, ex / 2, Math.Min(0, ey) - 35, ex + 20, 10, "Groundt");
		return g;
	}
}
