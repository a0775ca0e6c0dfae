// The host's stand-in for Unity's TopMenu scene file: built in code as the scripts expect it.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host;

public static class TopMenuScene
{
	public static void Build()
	{
		SoundPlayer();
		// The controllers sit on objects that stay active: their coroutines and instances live there.
		// The stamina's HttpConnector starts (and sets itself up) before TopMenuController asks it.
		GameObject stamina = Obj("UserStamina");
		var us = Add<UserStaminaController>(stamina);
		Add<HttpConnector>(stamina);
		GameObject sys = Obj("TopMenuSystem");
		Add<targetFrameRate>(sys);
		var pp = Add<PrivacyPolicyController>(sys);
		var ru = Add<RegistUserNameController>(sys);
		var rc = Add<RankingController>(sys);
		var tm = Add<TopMenuController>(sys);
		var ss = Add<StageSelectController>(sys);
		var sn = Add<ServerNotificationController>(sys);
		var ti = Add<title>(sys);

		GameObject canvas = Obj("Canvas");
		// The menu: title buttons, registration, course buttons and links (LoadURL reads each one's name).
		GameObject top = tm.top = Obj("top", canvas);
		Button("StageStart", top, ti.StageStart);
		GameObject area = Img("mainCheck", top).gameObject;	// held: startFlgSet each frame
		var mc = Add<mainCheck>(area);
		Add<HostButton>(area).onHold = mc.startFlgSet;
		mc.tex2 = Label("count", area, "0");
		mc.imgGS = Img("gauge", area);
		Button("button_regist", top, ru.RegistUserName);
		Button("button_user_delete", top, ru.DoUserDelete);
		Button("button_debug_delete", top, ru.DebugUserDelete);
		GameObject courses = Obj("courses", top);
		for (int i = 1; i <= 4; i++) { Link("button_stage_select" + i, courses); Link("button_stage_ranking" + i, courses); }
		Link("button_challenge_stage_select", courses);
		Link("button_challenge_stage_ranking", courses);
		GameObject links = Obj("links", top);
		foreach (string n in "button_web banner_snow button_twitter button_event button_odori button_zep button_factory banner_nazo button_support button_help".Split(' '))
			Link(n, links);

		// Footer (also RankingController's navi): shown after registration and with the rankings.
		GameObject footer = tm.footer = rc.navi = Panel("footer", canvas, false);
		Label("stamina_label", footer, "スタミナ");
		us.staminaText = Label("stamina", footer);

		// The chosen course's panel (opened by the select buttons and by a registration).
		GameObject stage = ru.stage_panel = rc.stage_panel = ss.stage_panel = Panel("stage_panel", canvas, false);
		Button("stage_start_button", stage, ti.StageStart);
		Button("stage_close_button", stage, () => stage.SetActive(false));

		// Name registration: active at the start so that its Start finds NameInput, errorText and GetName, then closes it.
		GameObject reg = ru.user_name_regist = Obj("user_name_regist", canvas);
		GameObject rp = ru.regist_panel = Panel("regist_panel", reg);
		Add<InputField>(Obj("NameInput", rp));
		Label("errorText", rp);
		Button("regist_check_button", rp, ru.CheckUserName);
		GameObject cb = ru.call_back_panel = Panel("regist_call_back_panel", reg);
		Label("GetName", cb);
		Button("regist_submit_button", cb, ru.SubmitUserName);
		Button("regist_back_button", cb, () => { ru.CloseCallBackPanel(); ru.OpenRegistPanel(); });
		ru.error_back_panel = Panel("error_back_panel", reg, false);

		// Rankings: active at the start so that its Start finds the type buttons and labels, then closes it.
		GameObject rk = rc.ranking_panel = Panel("ranking_panel", canvas);
		foreach (string n in new[] { "ranking_all", "ranking_time", "ranking_jump" }) Link(n, rk);
		Label("Ranking", rk);
		Label("time_label", rk);
		GameObject pd = rc.player_data_obj = Obj("player_data", rk);
		foreach (string n in new[] { "PlayerName", "PlayerRankNow", "PlayerNextPoint" }) Label(n, pd);
		GameObject sv = rc.scroll_view = Obj("ranking_scroll_view", rk);
		GameObject grid = rc.ranking_grid = rc.ui_grid = Obj("ranking_grid", sv);
		GameObject row = rc.ranking_data_obj = Img("RankingData_0", grid).gameObject;	// the row template: row 0, copied for the rest
		Img("RankingImage", row);
		foreach (string n in new[] { "UserRank", "UserName", "UserScore" }) Label(n, row);
		Img("Frame", row);
		GameObject rcb = rc.call_back_panel = Panel("ranking_call_back_panel", rk);
		Label("GetMessage", rcb);
		GameObject pv = rc.present_view = Panel("present_view", rk);
		Label("UserId", pv);
		Label("UserPass", pv);
		Button("present_close_button", pv, rc.ClosePresentPanel);
		Button("ranking_close_button", rk, rc.ClosePanel);
		Button("ranking_present_button", rk, rc.GetRankingPresent);
		rc.flame_image = Sprites("frame_rank1", "frame_rank2", "frame_rank3", "frame_rank");	// [3]: rank 4 and below
		rc.rank_image = Sprites("medal_gold", "medal_silver", "medal_bronze");
		rc.button_image = Sprites("rank_button_on", "rank_button_off");

		// Server notices, then the privacy consent over everything (its Start opens them when needed).
		sn.ban_panel = Panel("ban_panel", canvas, false);
		sn.notice_panel = Panel("notice_panel", canvas, false);
		pp.mask_obj = Panel("mask_panel", canvas, false);
		GameObject priv = pp.privacy_obj = Panel("privacy_panel", canvas, false);
		Button("privacy_agree_button", priv, () => { pp.AceptPrivacy(); pp.ClosePrivacyPanel(); pp.CloseMask(); });
		Button("privacy_exit_button", priv, pp.ExitGame);
	}

	static GameObject Panel(string name, GameObject parent, bool active = true)
	{
		GameObject g = Img(name, parent).gameObject;
		g.SetActive(active);
		return g;
	}

	static void Link(string name, GameObject parent) => Img(name, parent).gameObject.AddComponent<LoadURL>();

	static Sprite[] Sprites(params string[] names) => names.Select(n => new Sprite(n)).ToArray();
}
