/*
 * Drives the in-game HUD and the end-of-run dialogs from the state held in the shared
 * GameSystemController. Each frame Update refreshes the timer, coin counts, life icons, distances,
 * speed bar and mini map, then switches on gsc.state to animate a dialog, poll a server request or
 * run the result sequence. Server calls are coroutines started through HttpConnector and polled
 * once per frame through serv.state. httpConnectPhase records how far the current request chain
 * has got, and preState remembers where a network or access retry should resume. A cleared run
 * fetches the server time, posts the result fields, reads rankings and stamina, then hands over to
 * clearEffect, which reveals the score breakdown step by step before the result buttons appear.
 * Dialog button handlers mostly just change gsc.state; the matching Hide method shrinks the dialog
 * and then moves to a return state that fades out and loads the next scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reads the run's values from gsc (playTimer, coin counts, Life, distances, Speed and flags) and
/// writes gsc.state back when a button or a server reply decides the next step, so this class and
/// GameSystemController advance one shared state machine.
/// </summary>
public class UIController : MonoBehaviour {

	// user prm =============================================
	struct UserData
	{
		/// <summary>
		/// UserData's members are static, so they keep their values across scene loads; Start
		/// resets every one except Id, which it only overwrites when a user_id preference exists.
		/// </summary>
		public static string Id;
		/// <summary>
		/// Stage code used both for the stamina request on retry and for choosing the scene to
		/// reload: 1 to 4 for sc1 to sc4, 100 for the two challenge scenes, otherwise whatever
		/// SoundManager reports.
		/// </summary>
		public static int StgType;
		public static int Stamina;
		/// <summary>
		/// Running total built up by clearEffect as each score row appears; it is what the total
		/// score line shows, what the get-coin count is derived from and what OnClickSocialShare
		/// passes on.
		/// </summary>
		public static int Score;
		/// <summary>
		/// Ranks parsed from the result reply in phase 2 of the CLEAR flow and shown by the ranking
		/// steps of clearEffect; a rank the reply does not fill stays at the 0 set in Start.
		/// </summary>
		public static int RankTotal;
		public static int RankTime;
		public static int RankRunDistance;
		public static int RankDistance;
		/// <summary>
		/// New-record flags come from positions 3 to 5 of a six-part result reply and only decide
		/// whether the matching NEW labels are switched on.
		/// </summary>
		public static bool NewTotalFlg;
		public static bool NewTimeFlg;
		public static bool NewRunDistanceFlg;
		public static bool NewDistanceFlg;
	}

	// object and state =====================================
	private GameSystemController gsc;						// sys controller
	/// <summary>
	/// State to return to when the retry of the network-error or access-error dialog is chosen. It
	/// is written wherever a server call ends in NOTREACHABLE, TIMEOUT or an unreadable reply.
	/// </summary>
	private GameSystemController.State preState;
	private SeSet ssc;										// se controller
	/// <summary>
	/// Every request in this class goes through this one HttpConnector and is judged by its state
	/// field, so each flow starts a new request only after the previous one has been resolved by
	/// the phase logic in Update.
	/// </summary>
	private HttpConnector serv;
	/// <summary>
	/// Filled from the server-time reply in CLEAR phase 1 and passed to every EncryptRJ128 call in
	/// postResult; postResult refuses to post while it is null.
	/// </summary>
	private string serverTime = string.Empty;
	/// <summary>
	/// The last request coroutine started, kept so a TIMEOUT branch can stop it with StopCoroutine
	/// before switching to an error state.
	/// </summary>
	private IEnumerator coroutine;
	/// <summary>
	/// Step counter shared by the CLEAR, GAMEOVER, GAMEOVER_WAIT and RETURN_RETRY flows. Each flow
	/// starts its request when it finds 0, so any path into one of those states has to leave it at
	/// 0, which is why error branches, CLEAR_EFFECT and several Hide handlers reset it.
	/// </summary>
	private int httpConnectPhase = 0;
	private FadeCtrl fadeCtrl;

	// game ==============================================
	public GameObject[] Life;					// object life meter
	/// <summary>
	/// Only indices 0 and 1 are touched in this class, both hidden in challenge mode.
	/// </summary>
	public GameObject[] LifeEmpty;				// object life meter empty
	private GameObject TimeContainer;			// object time
	private Text minute_text;					// object time
	private Text second_text;					// object time
	private Text mirisecond_text;				// object time
	private Text coin_gold_text;				// object gold coin
	private Text coin_silver_text;				// object silver coin
	private Text coin_bronze_text;				// object bronze coin
	private Image dash_button;					// object dush button
	private Image jump_button;					// object jump button

	private GameObject RunDistanceContainer;	// object run_distance
	private Text run_distance_text;				// object run_distance
	private Text distance_text;					// object distance
	private Text distance_unit;					// object distance

	private Slider speed_slider;				// object speed slider
	/// <summary>
	/// Dark background behind the dialogs; the Show methods switch it on, and only Start and the
	/// pause-cancel path switch it off again.
	/// </summary>
	private Image bg_dialog;					// object bg dialog
	private Image pause_dialog;					// object pause dialog
	private Text pause_label;					// object pause text

	// result dialog object ====================================
	public Image result_dialog;					// object result Image
	/// <summary>
	/// Popped open first during the header step of clearEffect, then hidden and replaced by
	/// result_dialog once its scale reaches 1.
	/// </summary>
	public Image result_dialog_dummy;					// object result Image
	/// <summary>
	/// Both borders start with x scale 0 and are grown with PopCalc by the border steps of
	/// clearEffect.
	/// </summary>
	public Image result_dialog_middle_border;	// object result_border header
	public Image result_dialog_bottom_border;	// object result_border footer
	public Image result_meta_header;			// object result clear header
	public GameObject result_header_container;	// object result clear header
	public Text result_title_text;				// object result clear header

	// result dialog score time object
	public Text result_clear_time_label;		// object time
	public GameObject result_clear_time_container;	// object time
	public Text result_minute_text;				// object time
	public Text result_second_text;				// object time
	public Text result_mirisecond_text;			// object time
	public GameObject result_clear_time_score_container;// object time
	public Text result_clear_time_score_text;	// object time
	public GameObject result_clear_time_new_label;	// object time

	// result dialog score run_distance object
	public Text result_run_distance_label;		// object run_distance
	public GameObject result_run_distance_container;	// object run_distance
	public Text result_run_distance_text;		// object run_distance
	public GameObject result_run_distance_score_container;// object run_distance
	public Text result_run_distance_score_text;	// object run_distance
	public GameObject result_run_distance_new_label;// object run_distance

	// result dialog score distance object
	public Text result_distance_label;			// object world pos
	public GameObject result_distance_container;// object world pos
	public Text result_distance_text;			// object world pos
	public GameObject result_distance_score_container;// object world pos
	public Text result_distance_score_text;		// object world pos
	public GameObject result_distance_new_label;// object world pos

	// result dialog score gold coin object
	public Image result_coin_gold_label;		// object gold coin
	public GameObject result_coin_gold_container;// object gold coin
	public Text result_coin_gold_text;			// object gold coin
	public GameObject result_coin_gold_score_container;	// object gold coin
	public Text result_coin_gold_score_text;	// object gold coin
	public GameObject result_coin_gold_new_label;// object gold coin

	// result dialog score silver coin object
	public Image result_coin_silver_label;		// object silver coin
	public GameObject result_coin_silver_container;// object silver coin
	public Text result_coin_silver_text;		// object silver coin
	public GameObject result_coin_silver_score_container;	// object silver coin
	public Text result_coin_silver_score_text;	// object silver coin
	public GameObject result_coin_silver_new_label;// object silver coin

	// result dialog score bronze coin object
	public Image result_coin_bronze_label;		// object bronze coin
	public GameObject result_coin_bronze_container;// object bronze coin
	public Text result_coin_bronze_text;		// object bronze coin
	public GameObject result_coin_bronze_score_container;	// object bronze coin
	public Text result_coin_bronze_score_text;	// object bronze coin
	public GameObject result_coin_bronze_new_label;// object bronze coin

	// result dialog score life object
	public Image result_life_label;				// object life
	public GameObject result_life_container;	// object life
	public Text result_life_text;				// object life
	public GameObject result_life_score_container;	// object life
	public Text result_life_score_text;			// object life
	public GameObject result_life_new_label;	// object life

	// total score
	public Text result_total_score_label;		// object total score
	public GameObject result_total_score_container;// object total score
	public Text result_total_score_text;		// object total score
	public GameObject result_total_score_new_label;// object total score

	// get coin
	public Text result_get_coin_label;			// object get coin
	public GameObject result_get_coin_container;// object get coin
	public Text result_get_coin_score_text;		// object get coin
	public GameObject result_get_coin_new_label;// object get coin

	// total score total ranking
	public Text result_total_ranking_label;		// object ranking
	public GameObject result_total_ranking_container;// object ranking
	public Text result_total_ranking_text;		// object ranking
	public GameObject result_total_ranking_new_label;// object ranking

	// total score time ranking
	public Text result_time_ranking_label;		// object ranking
	public GameObject result_time_ranking_container;// object ranking
	public Text result_time_ranking_text;		// object ranking
	public GameObject result_time_ranking_new_label;// object ranking

	// total score run_distance ranking
	public Text result_run_distance_ranking_label;		// object ranking
	public GameObject result_run_distance_ranking_container;	// object ranking
	public Text result_run_distance_ranking_text;		// object ranking
	public GameObject result_run_distance_ranking_new_label;// object ranking

	// total score distance ranking
	public Text result_distance_ranking_label;		// object ranking
	public GameObject result_distance_ranking_container;// object ranking
	public Text result_distance_ranking_text;		// object ranking
	public GameObject result_distance_ranking_new_label;// object ranking

	// logo miku button
	public Image result_img_logo;				// object result logo
	public Image result_img_miku;				// object result miku

	// social button
	public GameObject social_button_container;	// object result social_button_container

	// result dialog button
	public GameObject result_footer_container;	// object result button
	/// <summary>
	/// The retry button is shown or hidden by the stamina reply in CLEAR phase 3; setEnabledButton
	/// switches the Image and its GameObject together.
	/// </summary>
	public Image result_watch_ad_button;		// object watch_ad button
	public Image result_retry_button;			// object retry button
	public Image result_menu_button;			// object menu button

	// error dialog object =========================
	private Image error_network_dialog;			// object error network dialog
	private Image error_access_dialog;			// object err access dialog
	private Image error_cheat_dialog;			// object error cheat dialog
	private Text error_cheat_label;				// object error cheat label
	private Image maintenance_dialog;			// object maintenance dialog

	// gameover dialog object ======================
	private Image gameover_bg;					// object gameover bg
	/// <summary>
	/// Eight labels found in Start by the names LabelGameOver0 to LabelGameOver7 and all switched
	/// on in one frame by the GAMEOVER step.
	/// </summary>
	private Text[] gameover_label;				// object gameover label
	private Image gameover_dialog;				// object gameover dialog
	private Image gameover_retry_button;		// object gameover retry button
	private Image stamina_zero_dialog;			// object stamina zero dialog

	// result dialog effect ======================
	public float dialogPopFrame = 8.0f;	// time
	/// <summary>
	/// Frames to wait between reveal steps of the result sequence; resultWaitFrame is decremented
	/// once per Update, so the wait follows the frame rate rather than seconds.
	/// </summary>
	public float resultDispWaitFrame = 60.0f;	// time
	/// <summary>
	/// Only used by Start as the first value of resultWaitFrame; the CLEAR flow overwrites it with
	/// resultDispWaitFrame before clearEffect starts.
	/// </summary>
	public float resultCalcWaitFrame = 5.0f;	// time
	/// <summary>
	/// Step counter for the score count-up; Ceiling(calcCount / 5) squared is added per frame, so
	/// the first five steps add 1 each, the next five add 4, the next five add 9.
	/// </summary>
	private int calcCount = 1;			// count
	/// <summary>
	/// Frames for a stamped number to shrink from scale 10 to 1: each frame subtracts 9 /
	/// resultStampWaitFrame, so 25 gives 0.36 per frame and 25 frames in all.
	/// </summary>
	public float resultStampWaitFrame = 25.0f;	// time
	/// <summary>
	/// Shared countdown for clearEffect and the RESULT state; each step that finishes reloads it,
	/// so one wait separates consecutive steps.
	/// </summary>
	private float resultWaitFrame = 0.0f;
	public float gameoverTextDispWaitFrame = 30.0f;	// time
	/// <summary>
	/// Frames the game-over labels stay on screen before GAMEOVER hands over to GAMEOVER_WAIT.
	/// </summary>
	public float gameoverDialogDispWaitFrame = 120.0f;	// time
	/// <summary>
	/// Countdown for the GAMEOVER reveal; it starts at 0, so the labels appear on the first
	/// GAMEOVER frame.
	/// </summary>
	private float gameoverWaitFrame = 0.0f;
	/// <summary>
	/// Set by OnClickSkipScoreCalc and cleared only in Start, so once pressed it also zeroes every
	/// later wait of the result sequence and the RESULT state in this scene.
	/// </summary>
	private bool effectSkipFlg = false;
	/// <summary>
	/// Stays false until the first Update finishes, so a pause message arriving before then does
	/// not open the pause dialog.
	/// </summary>
	private bool devicePauseChkFlg = false;

	/// <summary>
	/// Steps of clearEffect; each case names its own successor rather than following declaration
	/// order. Challenge runs skip the time, life and get-coin rows and the time ranking, while
	/// story runs skip the run-distance row and its ranking.
	/// </summary>
	public enum ClearEffectState
	{
		INITIALIZE,					// initialize
		DISP_LABEL_HEADER,			// disp clear header
		DISP_LABEL_TIME,			// disp clear time label
		DISP_TIME,					// disp clear time
		DISP_TIME_SCORE,			// disp clear time score
		DISP_TIME_NEW,				// disp clear time new
		DISP_LABEL_RUN_DISTANCE,	// disp run distance label
		DISP_RUN_DISTANCE,			// disp run distance
		DISP_RUN_DISTANCE_SCORE,	// disp run distance score
		DISP_RUN_DISTANCE_NEW,		// disp run distance new
		DISP_LABEL_DISTANCE,		// disp distance label
		DISP_DISTANCE,				// disp distance
		DISP_DISTANCE_SCORE,		// disp distance score
		DISP_DISTANCE_NEW,			// disp distance new
		DISP_LABEL_COIN_GOLD,		// disp gold coin label
		DISP_COIN_GOLD,				// disp gold coin
		DISP_COIN_GOLD_SCORE,		// disp gold coin score
		DISP_COIN_GOLD_NEW,			// disp gold coin new
		DISP_LABEL_COIN_SILVER,		// disp silver coin label
		DISP_COIN_SILVER,			// disp silver coin
		DISP_COIN_SILVER_SCORE,		// disp silver coin score
		DISP_COIN_SILVER_NEW,		// disp silver coin new
		DISP_LABEL_COIN_BRONZE,		// disp bronze coin label
		DISP_COIN_BRONZE,			// disp bronze coin
		DISP_COIN_BRONZE_SCORE,		// disp bronze coin score
		DISP_COIN_BRONZE_NEW,		// disp bronze coin new
		DISP_LABEL_LIFE,			// disp life label
		DISP_LIFE,					// disp life
		DISP_LIFE_SCORE,			// disp life score
		DISP_LIFE_SCORE_NEW,		// disp life score new
		DISP_MIDDLE_BORDER,			// disp middle border
		DISP_LABEL_TOTAL_SCORE,		// disp total label
		DISP_TOTAL_SCORE,			// disp total score
		DISP_TOTAL_SCORE_NEW,		// disp total score new
		DISP_LABEL_GET_COIN,		// disp get coin label
		DISP_GET_COIN,				// disp get coin
		DISP_GET_COIN_NEW,			// disp get coin new
		DISP_BOTTOM_BORDER,					// disp bottom border
		DISP_LABEL_TOTAL_RANKING,	// disp total rangking label
		DISP_TOTAL_RANKING,			// disp total ranking
		DISP_TOTAL_RANKING_NEW,		// disp total ranking new
		DISP_LABEL_TIME_RANKING,	// disp time rangking label
		DISP_TIME_RANKING,			// disp time ranking
		DISP_TIME_RANKING_NEW,		// disp time ranking new
		DISP_LABEL_RUN_DISTANCE_RANKING,	// disp run distance rangking label
		DISP_RUN_DISTANCE_RANKING,			// disp run distance ranking
		DISP_RUN_DISTANCE_RANKING_NEW,		// disp run distance ranking new
		DISP_LABEL_DISTANCE_RANKING,		// disp distance rangking label
		DISP_DISTANCE_RANKING,				// disp distance ranking
		DISP_DISTANCE_RANKING_NEW,			// disp distance ranking new
		SLIDE_LEFT_DIALOG,			// disp slide left result dialog
		END
	};
	/// <summary>
	/// Starts at INITIALIZE, the enum's default, and is not reset in this class, so the sequence
	/// runs once per scene load.
	/// </summary>
	private ClearEffectState clearEffectState;

	// online ============================================
	private bool ChallengeFlag = false;
	/// <summary>
	/// Debug-only switch read when the result reply comes back NG; see the NG branch of CLEAR phase
	/// 2.
	/// </summary>
	private bool ResultForceDisplay = false;

	// score =============================================
	private int BasePoint = 50000;
	/// <summary>
	/// Points per gold, silver and bronze coin; 5 gold, 10 silver and 20 bronze give 150 + 200 +
	/// 200 = 550.
	/// </summary>
	private int CoinGRate = 30;
	private int CoinSRate = 20;
	private int CoinCRate = 10;
	/// <summary>
	/// Points per remaining life, so 2 lives add 200.
	/// </summary>
	private int LifeRate = 100;
	/// <summary>
	/// Points per unit of the displayed jump distance, floored: 3.33 becomes 33.
	/// </summary>
	private int JumpRate = 10;
	private int TimeRate = 100;
	/// <summary>
	/// The total score divided by this and floored gives the coins earned, so 41283 points earn 41.
	/// </summary>
	private int GetCoinRate = 1000;

	// jump dist =========================================
	private float JumpDivRate = 3.0f;

	// flags =============================================
	private bool SocialButtonFlag = true;
	/// <summary>
	/// When true, coin counts, run distance and jump distance are capped at the limits below for
	/// the HUD, the result rows and the upload alike.
	/// </summary>
	private bool LimitParameterMax = true;
	/// <summary>
	/// Coin cap; counts at or above it show as 9999 and score as LimitCoinMax times the coin rate.
	/// </summary>
	private int LimitCoinMax = 9999;
	/// <summary>
	/// Run distance cap; at or above it the text is 999999.99 and the score part is 999999.
	/// </summary>
	private float LimitRunMax = 999999.99f;
	/// <summary>
	/// Jump distance cap; at or above it the text is 999.99 and the value used for scoring becomes
	/// this limit.
	/// </summary>
	private float LimitJumpMax = 999.99f;

	// mini map ==========================================
	private GameObject StartObj;
	private GameObject GoalObj;
	private Slider map_slider;					// object map_slider
	private Image map_frame;					// object map_frame
	private Image map_star;						// object map_star
	/// <summary>
	/// World x of PlayerTop when the scene starts, taken as the mini map origin.
	/// </summary>
	private float CHStartPosX = 0.0f;
	/// <summary>
	/// Goal x relative to CHStartPosX; left at 0 unless the goal object and all three map UI parts
	/// were found.
	/// </summary>
	private float CHGoalPosX = 0.0f;

	// dash bar gradation ================================
	private Image dash_bar_fill;				// object dash_bar_fill
	/// <summary>
	/// Built once in BarGraInit and sampled each frame by BarGraSet to colour the dash bar fill by
	/// speed.
	/// </summary>
	private Gradient dash_gg;					// Gradient
	private GradientColorKey[] Dash1Grad;		// GradientColorKey
	private GradientAlphaKey[] Dash2Grad;		// GradientAlphaKey

	// sumaho text ================================
	private Image sumaho_img;					// image
	// count down text ============================
	private Text count_down_start_text;
	private GameObject count_down_restart;
	private Text count_down_restart_label;
	private Text count_down_restart_second_text;
	private Text count_down_restart_mirisecond_text;


	// initialize
	void Start () {
		// Start looks every HUD and dialog object up by scene path with GameObject.Find, which
		// only finds active objects, so these objects have to be active when the scene loads; many
		// are hidden here right after being found.
		gsc = GameObject.Find ("GS/GameSystemController").GetComponent<GameSystemController> ();	// sys controller
		ssc = gameObject.GetComponent<SeSet> ();								// se
		serv = gameObject.GetComponent<HttpConnector> ();						// http
		httpConnectPhase = 0;													// http
		serverTime = string.Empty;												// servertime

		// The two challenge scene names turn on ChallengeFlag, which the rest of Start and the
		// per-frame methods read.
		if (Application.loadedLevelName == "scrand" || Application.loadedLevelName == "sc5") {
			ChallengeFlag = true;
		}

		fadeCtrl = GameObject.Find ("CanvasGameUI/DialogContainer/Fade").GetComponent<FadeCtrl> ();	// fadeCtrl

		TimeContainer = GameObject.Find ("CanvasGameUI/TimeContainer").gameObject;								// time
		minute_text = GameObject.Find ("CanvasGameUI/TimeContainer/Minute").GetComponent<Text> ();				// time
		second_text = GameObject.Find ("CanvasGameUI/TimeContainer/Second").GetComponent<Text>();				// time
		mirisecond_text = GameObject.Find ("CanvasGameUI/TimeContainer/MiriSecond").GetComponent<Text>();		// time

		coin_gold_text = GameObject.Find ("CanvasGameUI/CoinContainer/LabelCoinGold").GetComponent<Text> ();	// gold coin

		coin_silver_text = GameObject.Find ("CanvasGameUI/CoinContainer/LabelCoinSilver").GetComponent<Text>();	// silver coin

		coin_bronze_text = GameObject.Find ("CanvasGameUI/CoinContainer/LabelCoinBronze").GetComponent<Text>();	// bronze coin

		RunDistanceContainer = GameObject.Find ("CanvasGameUI/RunDistanceContainer").gameObject;								// run_distance
		run_distance_text = GameObject.Find ("CanvasGameUI/RunDistanceContainer/RunDistance").GetComponent<Text>();		// run_distance

		distance_text = GameObject.Find ("CanvasGameUI/DistanceContainer/Distance").GetComponent<Text>();		// distance
		distance_unit = GameObject.Find ("CanvasGameUI/DistanceContainer/DistanceUnit").GetComponent<Text>();	// distance

		sumaho_img = GameObject.Find ("CanvasGameUI/sumahoImg").GetComponent<Image>();							// sumaho Img

		dash_button = GameObject.Find ("CanvasGameUI/BtnDash/BtnDashPush").GetComponent<Image> ();	// dush button
		jump_button = GameObject.Find ("CanvasGameUI/BtnJump/BtnJumpPush").GetComponent<Image> ();	// jump button
		// Both buttons start hidden; DashJumpBtnToggle then shows them each frame from gsc.DashFlg
		// and gsc.JumpFlg.
		dash_button.gameObject.SetActive (false);													// dush button
		jump_button.gameObject.SetActive (false);													// jump bto

		speed_slider = GameObject.Find ("CanvasGameUI/DashBar").GetComponent<Slider> ();			// speed slider
		speed_slider.value = 0.0f;																	// speed slider

		// Run counters on gsc are zeroed here, before the first HUD refresh reads them.
		gsc.Score = 0;						// score
		gsc.Coin = 0;						// coin
		gsc.CoinC = 0;						// coin bronze
		gsc.CoinS = 0;						// coin silver
		gsc.CoinG = 0;						// coin gold
		if (ChallengeFlag) {
			// chalenge mode
			gsc.Life = 1;
			Life [0].gameObject.SetActive (false);
			LifeEmpty [0].gameObject.SetActive (false);
			Life [1].gameObject.SetActive (false);
			LifeEmpty [1].gameObject.SetActive (false);
			TimeContainer.SetActive (false);
			RunDistanceContainer.SetActive (true);

			// With the time display hidden, the distance text and its unit move right by 150.5 -
			// 19.0 = 131.5 units from where the scene placed them.
			distance_text.rectTransform.localPosition = new Vector3 (distance_text.rectTransform.localPosition.x + (150.5f - 19.0f), distance_text.rectTransform.localPosition.y, 0.0f);
			distance_unit.rectTransform.localPosition = new Vector3 (distance_unit.rectTransform.localPosition.x + (150.5f - 19.0f), distance_unit.rectTransform.localPosition.y, 0.0f);
		} else {
			// story mode
			gsc.Life = 3;
			// Story runs start with three lives, matching the /3 shown on the result screen, and
			// show the timer instead of the run distance.
			TimeContainer.SetActive (true);
			RunDistanceContainer.SetActive (false);
		}
		// Filling the labels once here makes the HUD show zeroed values before the first Update;
		// it calls serv, so it has to stay after the HttpConnector lookup.
		SetUILabel ();

		// mini map
		MiniMapInit();

		// bar gra
		BarGraInit();

		bg_dialog = GameObject.Find ("CanvasGameUI/DialogContainer/DialogBackground").GetComponent<Image> ();			// bg dialog

		pause_dialog = GameObject.Find ("CanvasGameUI/DialogContainer/PauseDialog").GetComponent<Image> ();				// pause dialog
		pause_label = GameObject.Find ("CanvasGameUI/DialogContainer/PauseDialog/LabelPause").GetComponent<Text>();	// pause

		error_network_dialog = GameObject.Find ("CanvasGameUI/DialogContainer/ErrorNetworkDialog").GetComponent<Image> ();	// network
		error_access_dialog = GameObject.Find ("CanvasGameUI/DialogContainer/ErrorAccessDialog").GetComponent<Image> ();	// err access
		error_cheat_dialog = GameObject.Find ("CanvasGameUI/DialogContainer/ErrorCheatDialog").GetComponent<Image> ();		// error cheat
		error_cheat_label = GameObject.Find ("CanvasGameUI/DialogContainer/ErrorCheatDialog/LabelErrorCheat").GetComponent<Text> ();		// error cheat
		maintenance_dialog = GameObject.Find ("CanvasGameUI/DialogContainer/MaintenanceDialog").GetComponent<Image> ();	// maintenance

		stamina_zero_dialog = GameObject.Find ("CanvasGameUI/DialogContainer/StaminaZeroDialog").GetComponent<Image> ();	// stamina zero

		// gameover
		gameover_dialog = GameObject.Find ("CanvasGameUI/DialogContainer/GameOverDialog").GetComponent<Image> ();		// gameover
		gameover_retry_button = GameObject.Find ("CanvasGameUI/DialogContainer/GameOverDialog/BtnGameOverRetry").GetComponent<Image> ();		// retry
		gameover_bg = GameObject.Find ("CanvasGameUI/GameOver/GameOverBackground").GetComponent<Image> ();		// gameover bg
		gameover_bg.gameObject.SetActive (false);
		// Eight game-over labels are found by numbered names and hidden until the GAMEOVER step
		// switches them on.
		gameover_label = new Text[8];
		for (int i = 0; i <= 7; i++) {
			gameover_label [i] = GameObject.Find ("CanvasGameUI/GameOver/LabelGameOver" + i).GetComponent<Text> ();		// gameover label
			gameover_label [i].gameObject.SetActive (false);
		}

		// result dialog label object ================
		bg_dialog.gameObject.SetActive (false);						// hidden bg dialog

		resultWaitFrame = resultCalcWaitFrame;						// calc wait frame
		calcCount = 1;												// calc count
		effectSkipFlg = false;										// skip flg

		// result dialog title object ================
		result_meta_header.rectTransform.localScale = new Vector3 (0.0f, 1.0f, 1.0f);	// clear header
		result_meta_header.gameObject.SetActive (false);							// clear header
		result_header_container.SetActive(false);		// header
		result_clear_time_label.gameObject.SetActive (false);						// time
		result_clear_time_container.SetActive (false);								// time
		result_clear_time_score_container.SetActive (false);						// time score
		result_clear_time_new_label.SetActive(false);								// time new

		// result dialog score run distance
		result_run_distance_label.gameObject.SetActive (false);						// run_distance
		result_run_distance_container.SetActive (false);								// run_distance
		result_run_distance_score_container.SetActive (false);						// run_distance score
		result_run_distance_new_label.SetActive(false);								// run_distance new

		// result dialog score distance object
		result_distance_label.gameObject.SetActive (false);							// distance
		result_distance_container.SetActive (false);								// distance
		result_distance_score_container.SetActive (false);							// distance score
		result_distance_new_label.SetActive(false);									// distance new

		// result dialog score gold coin object ======
		result_coin_gold_label.gameObject.SetActive (false);						// gold coin
		result_coin_gold_container.SetActive (false);								// gold coin
		result_coin_gold_score_container.SetActive (false);							// gold coin score
		result_coin_gold_new_label.SetActive(false);								// gold coin new

		// result dialog score silver coin object ==================
		result_coin_silver_label.gameObject.SetActive (false);						// silver coin
		result_coin_silver_container.SetActive (false);								// silver coin
		result_coin_silver_score_container.SetActive (false);						// silver coin score
		result_coin_silver_new_label.SetActive(false);								// silver coin new

		// result dialog score bronze coin object ==================
		result_coin_bronze_label.gameObject.SetActive (false);						// bronze coin
		result_coin_bronze_container.SetActive (false);								// bronze coin
		result_coin_bronze_score_container.SetActive (false);						// bronze coin score
		result_coin_bronze_new_label.SetActive(false);								// bronze coin new

		// result dialog score life object =========================
		result_life_label.gameObject.SetActive (false);								// life
		result_life_container.SetActive (false);									// life
		result_life_score_container.SetActive (false);								// life score
		result_life_new_label.SetActive (false);									// life new

		// result dialog score total object ========================
		result_total_score_text.rectTransform.localScale = new Vector3 (10.0f, 10.0f, 10.0f);	// total
		result_total_score_label.gameObject.SetActive (false);						// total
		result_total_score_container.SetActive (false);								// total score
		result_total_score_new_label.SetActive (false);								// total new

		// result dialog get coin object ===========================
		result_get_coin_score_text.rectTransform.localScale = new Vector3 (10.0f, 10.0f, 10.0f);	// get coin
		result_get_coin_label.gameObject.SetActive (false);							// result get coin
		result_get_coin_container.SetActive (false);								// result get coin
		result_get_coin_new_label.SetActive (false);								// result get coin

		// result dialog ranking total object ======================
		result_total_ranking_text.rectTransform.localScale = new Vector3 (10.0f, 10.0f, 10.0f);	// total ranking
		result_total_ranking_label.gameObject.SetActive (false);					// total ranking
		result_total_ranking_container.SetActive (false);							// total ranking
		result_total_ranking_new_label.SetActive(false);							// total ranking new

		// result dialog ranking time object =======================
		result_time_ranking_text.rectTransform.localScale = new Vector3 (10.0f, 10.0f, 10.0f);	// time ranking
		result_time_ranking_label.gameObject.SetActive (false);						// time ranking
		result_time_ranking_container.SetActive (false);							// time ranking
		result_time_ranking_new_label.SetActive (false);							// time ranking new

		// result dialog ranking run_distance object ===============
		result_run_distance_ranking_text.rectTransform.localScale = new Vector3 (10.0f, 10.0f, 10.0f);	// run_distance ranking
		result_run_distance_ranking_label.gameObject.SetActive (false);					// run_distance ranking
		result_run_distance_ranking_container.SetActive(false);					// run_distance ranking
		result_run_distance_ranking_new_label.SetActive(false);						// run_distance ranking new

		// result dialog ranking distance object ===================
		result_distance_ranking_text.rectTransform.localScale = new Vector3 (10.0f, 10.0f, 10.0f);			// distance rankig
		result_distance_ranking_label.gameObject.SetActive (false);					// distance ranking
		result_distance_ranking_container.SetActive (false);						// distance ranking
		result_distance_ranking_new_label.SetActive(false);							// distance ranking new

		// result dialog click object ===============================
		result_img_logo.gameObject.SetActive(false);								// hidden logo image
		result_img_miku.gameObject.SetActive(false);								// hidden miku image
		social_button_container.SetActive (false);									// hidden social
		result_footer_container.SetActive (false);									// hidden button

		// result dialog frame object ==============================
		result_dialog_dummy.gameObject.SetActive (false);							// hidden dummy
		// Borders start collapsed on x, like the header, and are grown by their border steps.
		result_dialog_middle_border.rectTransform.localScale = new Vector3 (0.0f, 1.0f, 1.0f);						// frame
		result_dialog_middle_border.gameObject.SetActive (false);					// hidden frame
		result_dialog_bottom_border.rectTransform.localScale = new Vector3 (0.0f, 1.0f, 1.0f);						// frame
		result_dialog_bottom_border.gameObject.SetActive (false);					// hidden frame
		// The result dialog starts at x -75; SLIDE_LEFT_DIALOG later moves it to -150.
		result_dialog.rectTransform.anchoredPosition = new Vector2 (-75.0f, result_dialog.rectTransform.anchoredPosition.y);	// pos
		result_dialog.gameObject.SetActive (false);									// hidden dialog

		count_down_start_text = GameObject.Find ("CanvasGameUI/CountDownStart/TextCountDownStart").GetComponent<Text>();					// count down text
		count_down_restart = GameObject.Find ("CanvasGameUI/CountDownReStart");										// count down restart obj
		count_down_restart_label = GameObject.Find("CanvasGameUI/CountDownReStart/LabelReStart").GetComponent<Text>();					// count down text
		count_down_restart_second_text = GameObject.Find ("CanvasGameUI/CountDownReStart/TextCountDownReStartSecond").GetComponent<Text>();	// count down text
		count_down_restart_mirisecond_text = GameObject.Find ("CanvasGameUI/CountDownReStart/TextCountDownReStartMiriSecond").GetComponent<Text>();	// count down text
		// The restart countdown starts hidden; ReStartCountCheck shows it only while playing in
		// reverse.
		count_down_restart.gameObject.SetActive (false);

		// report
		if (PlayerPrefs.GetString ("user_id", string.Empty) != string.Empty)
		{
			// The stored user_id has its last ten characters removed before it is used as the id
			// sent to the server.
			UserData.Id = PlayerPrefs.GetString ("user_id", string.Empty).Remove(PlayerPrefs.GetString ("user_id", string.Empty).Length - 10, 10);
		}else{
			MyDebug.Log ("userID empty");
		}
		// Scene name to stage code; NextLoadLevel reverses this map, and both challenge scenes
		// give 100, which reloads as sc5.
		if (Application.loadedLevelName == "sc1") {
			UserData.StgType = 1;
		}else 	if (Application.loadedLevelName == "sc2") {
			UserData.StgType = 2;
		}else 	if (Application.loadedLevelName == "sc3") {
			UserData.StgType = 3;
		}else 	if (Application.loadedLevelName == "sc4") {
			UserData.StgType = 4;
		}else	if (Application.loadedLevelName == "scrand" || Application.loadedLevelName == "sc5")
		{
			UserData.StgType = 100;
		}
		else{
			// Any other scene takes the stage code from SoundManager.
			UserData.StgType = SoundManager.Instance.StageSelGet ();
		}
		// UserData is static, so these resets keep a previous run's stamina, score, ranks and
		// flags out of this one.
		UserData.Stamina = 0;
		UserData.Score = 0;
		UserData.RankTotal = 0;
		UserData.RankTime = 0;
		UserData.RankRunDistance = 0;
		UserData.RankDistance = 0;
		UserData.NewTotalFlg = false;
		UserData.NewTimeFlg = false;
		UserData.NewRunDistanceFlg = false;
		UserData.NewDistanceFlg = false;
	}

	/// <summary>
	/// Each frame the HUD is refreshed first and then gsc.state selects one dialog animation,
	/// server step or transition. Update keeps being called while Time.timeScale is 0, so the pause
	/// dialog and the frame-counted waits still advance during a pause.
	/// </summary>
	void Update () {

		// スタートカウント
		StartCountCheck();

		// リスタートカウント
		ReStartCountCheck();
		
		// SetUILabel runs each frame but leaves the labels untouched during maintenance and the
		// game-over states.
		SetUILabel ();

		// life display toggle
		LifeToggleOff (gsc.Life);

		// dush jump button display ================================
		DashJumpBtnToggle ();

		// ============================ running meter
		RunSet ();

		// ============================ distance
		JumpSet ();

		// ============================ speed meter
		SpeedSet ();

		// ================================== mini map
		MiniMapSet ();



		// state =================================================
		switch (gsc.state) {
		// ShowPauseDialog runs every frame in PAUSE and stops growing the dialog once its scale
		// reaches 1.
		case GameSystemController.State.PAUSE:			// pause && giveup
			ShowPauseDialog ();							// pause dialog up
			break;

		// Both choices first shrink the pause dialog; HidePauseDialog acts on the choice only once
		// the scale has reached 0.
		case GameSystemController.State.PAUSE_GIVEUP:	// giveup
		case GameSystemController.State.PAUSE_CANCEL:	// cancel
			HidePauseDialog ();							// hidden pause
			break;

		// A cleared run walks through request phases, one poll per frame: 0 starts the server-time
		// request, 1 waits for it and posts the result, 2 reads rankings and asks for stamina, 3
		// reads stamina, and 4 or more starts the result animation.
		case GameSystemController.State.CLEAR:			// clear
			bg_dialog.gameObject.SetActive (true);
			if (httpConnectPhase == 0) {
				// result server time get start
				serv.setUp(30.0f);
				// The server time comes first because postResult hands it to every EncryptRJ128
				// call and refuses to post without it.
				coroutine = serv.getServerTime ();
				StartCoroutine (coroutine);

				httpConnectPhase = 1;
			}else if(httpConnectPhase == 1){
				// While the request is still CONNECTING nothing happens and the phase stays at 1
				// for the next frame.
				if (serv.state == HttpConnector.State.CONNECTING) {			// now connecting

				}else if(serv.state == HttpConnector.State.OK){				// connected

					// server time get
					serverTime = serv.getResponse ();

					// post result start
					postResult ();
				}else if(serv.state == HttpConnector.State.NG){				// connect response ng
					// An NG reply to the time request goes straight to the ERROR_CHEAT dialog,
					// which offers only a menu exit; release builds show a fixed message, debug
					// builds show the reply and the user id.
					gsc.state = GameSystemController.State.ERROR_CHEAT;
					if (!Debug.isDebugBuild) {
						error_cheat_label.text = "不正なデータが送信されました";
					}else{
						error_cheat_label.text = "E1 :ServRes="+serv.getResponse()+" :UserID="+UserData.Id;
					}
					httpConnectPhase = 0;
				}else if(serv.state == HttpConnector.State.TIMEOUT){		// connect timeout
					// A timeout stops the request coroutine and saves CLEAR in preState, so the
					// access dialog's retry restarts this whole chain from phase 0.
					StopCoroutine (coroutine);
					preState = gsc.state;
					gsc.state = GameSystemController.State.ERROR_ACCESS;
					httpConnectPhase = 0;
				}else if(serv.state == HttpConnector.State.NOTREACHABLE)	// noconnect
				{
					// An unreachable network also saves CLEAR in preState for the network dialog's
					// retry; no coroutine is stopped here.
					preState = gsc.state;
					gsc.state = GameSystemController.State.ERROR_NETWORK;
					httpConnectPhase = 0;
				}else if(serv.state == HttpConnector.State.MAINTENANCE)		// maintenance
				{
					// Maintenance and ban replies end the flow without a retry path; a ban also
					// stores ban_user = 1 in PlayerPrefs before returning to the menu.
					gsc.state = GameSystemController.State.MAINTENANCE;
					httpConnectPhase = 0;
				}else if(serv.state == HttpConnector.State.BAN)				// ban
				{
					gsc.state = GameSystemController.State.RETURN_MENU;
					PlayerPrefs.SetInt("ban_user", 1);
					httpConnectPhase = 0;
				}
			}else if(httpConnectPhase == 2){
				if (serv.state == HttpConnector.State.CONNECTING) {			// now connecting

				}else if(serv.state == HttpConnector.State.OK){				// connected
					// result get 
					string[] st = serv.getResponse ().Split ('-');
					// The reply is dash-separated integers: three values carry ranks only, six add
					// new-record flags. For example 12-5-30-1-0-1 gives total rank 12, time rank 5
					// (run-distance rank in challenge mode), distance rank 30, a new total record,
					// no new time record and a new distance record.
					int resultNum = st.Length;
					if (resultNum == 3 || resultNum == 6) {
						int n = 0;
						for (int i = 0; i < resultNum; i++) {
							n = 0;
							// Any part that is not an integer sets the phase to 0 as a failure
							// marker; later parts are still parsed, and the check after the loop
							// turns the marker into ERROR_CHEAT.
							if (int.TryParse (st [i], out n)) {
								switch (i) {
								case 0:
									UserData.RankTotal = n;
									break;
								case 1:
									if (ChallengeFlag) {
										UserData.RankRunDistance = n;
									} else {
										UserData.RankTime = n;
									}
									break;
								case 2:
									UserData.RankDistance = n;
									break;
								case 3:
									// Only a value of exactly 1 counts as a new record; any other
									// integer clears the flag.
									UserData.NewTotalFlg = (n == 1) ? true : false;
									break;
								case 4:
									if (ChallengeFlag) {
										UserData.NewRunDistanceFlg = (n == 1) ? true : false;
									} else {
										UserData.NewTimeFlg = (n == 1) ? true : false;
									}
									break;
								case 5:
									UserData.NewDistanceFlg = (n == 1) ? true : false;
									break;
								}
							} else {
								httpConnectPhase = 0;
							}
						}
						// Still being in phase 2 means every part parsed, so the stamina query
						// starts and its reply is read in phase 3.
						if (httpConnectPhase == 2) {

							// stamina get start
							serv.setUp (30.0f);
							httpConnectPhase = 3;
							coroutine = serv.getUserStamina (UserData.Id);
							StartCoroutine (coroutine);
						} else {
							gsc.state = GameSystemController.State.ERROR_CHEAT;
							if (!Debug.isDebugBuild) {
								error_cheat_label.text = "不正なデータが送信されました";
							} else {
								error_cheat_label.text = "E2 :ServRes=" + serv.getResponse () + " :UserID=" + UserData.Id;
							}
							httpConnectPhase = 0;
						}
					} else {
						// A reply with any part count other than 3 or 6 is handled like an
						// unparsable one.
						gsc.state = GameSystemController.State.ERROR_CHEAT;
						if (!Debug.isDebugBuild) {
							error_cheat_label.text = "不正なデータが送信されました";
						} else {
							error_cheat_label.text = "E3 :ServRes=" + serv.getResponse () + " :UserID=" + UserData.Id;
						}
						httpConnectPhase = 0;
					}
				}else if(serv.state == HttpConnector.State.NG){				// connect response ng
					// Only with ResultForceDisplay on in a debug build does an NG reply continue
					// to the stamina query with fixed ranks; otherwise it ends in ERROR_CHEAT like
					// the other bad replies.
					if (ResultForceDisplay && Debug.isDebugBuild) {
						// 強制リザルト表示
						serv.state = HttpConnector.State.OK;
						UserData.RankTotal = 39;
						UserData.RankTime = 39;
						UserData.RankRunDistance = 39;
						UserData.RankDistance = 39;
						// stamina get start
						serv.setUp (30.0f);
						coroutine = serv.getUserStamina (UserData.Id);
						StartCoroutine (coroutine);
						httpConnectPhase = 3;
					} else {
						gsc.state = GameSystemController.State.ERROR_CHEAT;
						if (!Debug.isDebugBuild) {
							error_cheat_label.text = "不正なデータが送信されました";
						} else {
							error_cheat_label.text = "E4 :ServRes=" + serv.getResponse () + " :UserID=" + UserData.Id;
						}
						httpConnectPhase = 0;
					}
				}else if(serv.state == HttpConnector.State.TIMEOUT){		// connect timeout
					// The timeout and unreachable branches here mirror phase 1 and also save CLEAR
					// in preState, so a retry fetches the server time and posts the result again.
					StopCoroutine (coroutine);
					preState = gsc.state;
					gsc.state = GameSystemController.State.ERROR_ACCESS;
					httpConnectPhase = 0;
				}else if(serv.state == HttpConnector.State.NOTREACHABLE)	// noconnect
				{
					preState = gsc.state;
					gsc.state = GameSystemController.State.ERROR_NETWORK;
					httpConnectPhase = 0;
				}else if(serv.state == HttpConnector.State.MAINTENANCE)		// maintenance
				{
					gsc.state = GameSystemController.State.MAINTENANCE;
					httpConnectPhase = 0;
				}else if(serv.state == HttpConnector.State.BAN)				// ban
				{
					gsc.state = GameSystemController.State.RETURN_MENU;
					PlayerPrefs.SetInt("ban_user", 1);
					httpConnectPhase = 0;
				}
			}else if(httpConnectPhase == 3){
				// Stamina only decides whether the retry button is offered, so every outcome
				// except maintenance and ban moves on to phase 4, with the button hidden on
				// failure.
				if (serv.state == HttpConnector.State.CONNECTING) {			// now connecting

				}else if(serv.state == HttpConnector.State.OK){				// connected
					// stamina get

					string res = serv.getJsonParam (serv.getResponse (),"befor_stamina");
					// befor_stamina is read from the JSON reply; a positive integer enables retry,
					// while 0, a negative value or an unparsable value hides it.
					int num = 0;
					if (int.TryParse (res, out num)) {
						UserData.Stamina = num;
						if (UserData.Stamina > 0) {
							setEnabledButton (ref result_retry_button, true);
						} else {
							setEnabledButton (ref result_retry_button, false);
						}
						httpConnectPhase = 4;
					} else {
						setEnabledButton (ref result_retry_button, false);
						httpConnectPhase = 4;
					}
				}else if(serv.state == HttpConnector.State.NG){				// connect response ng
					setEnabledButton (ref result_retry_button, false);
					httpConnectPhase = 4;
				}else if(serv.state == HttpConnector.State.TIMEOUT){		// connect timeout
					StopCoroutine (coroutine);
					setEnabledButton (ref result_retry_button, false);
					httpConnectPhase = 4;
				}else if(serv.state == HttpConnector.State.NOTREACHABLE)	// noconnect
				{
					setEnabledButton (ref result_retry_button, false);
					httpConnectPhase = 4;
				}else if(serv.state == HttpConnector.State.MAINTENANCE)		// maintenance
				{
					// Maintenance and ban still abort here, even though the result reply was
					// already read in phase 2.
					gsc.state = GameSystemController.State.MAINTENANCE;
					httpConnectPhase = 0;
				}else if(serv.state == HttpConnector.State.BAN)				// ban
				{
					gsc.state = GameSystemController.State.RETURN_MENU;
					PlayerPrefs.SetInt("ban_user", 1);
					httpConnectPhase = 0;
				}
			}else if(httpConnectPhase >=4){
				// Loading the display wait before switching state makes the first waiting step of
				// clearEffect pause resultDispWaitFrame frames.
				resultWaitFrame = resultDispWaitFrame;
				gsc.state = GameSystemController.State.CLEAR_EFFECT;
			}
			break;

		case GameSystemController.State.CLEAR_EFFECT:	// clear effect
			// Resetting the phase on each frame of the effect leaves it at 0 for a flow that runs
			// later in this scene, such as RETURN_RETRY after the retry button.
			httpConnectPhase = 0;
			clearEffect ();								// clear effect
			break;

		case GameSystemController.State.RESULT:			// result && wait frame
			// Once the skip flag is set the wait is dropped; either way the social container and
			// footer are switched on when the countdown runs out, repeating what END already did.
			if ( effectSkipFlg ) {
				resultWaitFrame = 0;
			}
			if (resultWaitFrame > 0) {
				resultWaitFrame--;
			} else {
				if ( SocialButtonFlag ){
					social_button_container.SetActive (true);			// disp social
				}
				result_footer_container.SetActive (true);			// disp button
			}
			break;

		// Retry and menu from the result dialog share HideResultDialog, which shrinks the dialog
		// before acting on the choice.
		case GameSystemController.State.RESULT_RETRY:	// RESULT_RETRY
		case GameSystemController.State.RESULT_MENU:	// RESULT_MENU
			HideResultDialog ();						// hidden retry
			break;

		case GameSystemController.State.ERROR_NETWORK:	// ERROR_NETWORK
			ShowErrorNetworkDialog ();					// show network
			break;

		// Network retry and menu both shrink the dialog first; retry then returns to preState with
		// the phase reset.
		case GameSystemController.State.ERROR_NETWORK_RETRY:
		case GameSystemController.State.ERROR_NETWORK_MENU:
			HideErrorNetworkDialog ();					// hidden network
			break;

		case GameSystemController.State.ERROR_ACCESS:	// ERROR_ACCESS
			ShowErrorAccessDialog ();					// show err access
			break;

		case GameSystemController.State.ERROR_ACCESS_RETRY:
		case GameSystemController.State.ERROR_ACCESS_MENU:
			HideErrorAccessDialog ();					// hidden err access
			break;

		case GameSystemController.State.ERROR_CHEAT:	// ERROR_CHEAT
			ShowErrorCheatDialog ();					// show error cheat
			break;

		case GameSystemController.State.ERROR_CHEAT_MENU:
			HideErrorCheatDialog ();					// hidden error cheat
			break;

		case GameSystemController.State.MAINTENANCE:	// MAINTENANCE
			ShowMaintenanceDialog ();					// show maintenance
			break;

		case GameSystemController.State.MAINTENANCE_MENU:
			HideMaintenanceDialog ();					// hidden maintenance
			break;

		// Challenge runs show no game-over screen: the state becomes CLEAR, so the result is
		// posted and shown as for a clear.
		case GameSystemController.State.GAMEOVER:		// GAMEOVER

			if (ChallengeFlag) {
				// challenge mode 
				gsc.state = GameSystemController.State.CLEAR;
			} else {
				// story mode
				count_down_restart.gameObject.SetActive (false);
				gameover_bg.gameObject.SetActive (true);
				// During GAMEOVER the phase is only a local step counter: 0 waits and then shows
				// the labels, 4 waits gameoverDialogDispWaitFrame frames and then hands over to
				// GAMEOVER_WAIT with the phase reset.
				if (httpConnectPhase == 0) {
					if ( effectSkipFlg ) {
						gameoverWaitFrame = 0.0f;
					}
					if (gameoverWaitFrame > 0.0f) {
						gameoverWaitFrame--;
					} else {
						// All eight labels are switched on within this one frame.
						gameover_label [0].gameObject.SetActive (true);
						gameover_label [4].gameObject.SetActive (true);
						gameover_label [1].gameObject.SetActive (true);
						gameover_label [5].gameObject.SetActive (true);
						gameover_label [2].gameObject.SetActive (true);
						gameover_label [6].gameObject.SetActive (true);
						gameover_label [3].gameObject.SetActive (true);
						gameover_label [7].gameObject.SetActive (true);
						gameoverWaitFrame = gameoverDialogDispWaitFrame;
						httpConnectPhase = 4;
					}
				} else if (httpConnectPhase == 4) {	
					if ( effectSkipFlg ) {
						gameoverWaitFrame = 0.0f;
					}
					if (gameoverWaitFrame > 0.0f) {
						gameoverWaitFrame--;
					} else {
						gsc.state = GameSystemController.State.GAMEOVER_WAIT;
						httpConnectPhase = 0;
					}
				}

				break;
			}
			break;

		// GAMEOVER_WAIT fades the screen out while it reports the game over, reads stamina and
		// pops the game-over dialog: phase 0 sends, 1 waits, 2 reads stamina, 3 shows the dialog
		// once the fade is complete, 4 idles until a button is pressed.
		case GameSystemController.State.GAMEOVER_WAIT:	// GAMEOVER_WAIT
			// fadeOut is called on every frame of this state; the dialog waits for fadealpha to
			// reach 1.
			fadeCtrl.fadeOut();
			if (httpConnectPhase == 0) {
				// The game-over report passes 5.0 to setUp where the other requests here pass
				// 30.0.
				serv.setUp(5.0f);
				coroutine = serv.setGameOver (UserData.Id);
				StartCoroutine (coroutine);

				httpConnectPhase = 1;
			}else	if (httpConnectPhase == 1) {
				if (serv.state == HttpConnector.State.CONNECTING) {			// now connecting

				}else if(serv.state == HttpConnector.State.OK){				// connected
					// Any outcome of the report except maintenance or ban moves on to phase 2, so
					// a failed report does not block the game-over screen.
					httpConnectPhase = 2;
				}else if(serv.state == HttpConnector.State.NG){				// connect response ng
					httpConnectPhase = 2;
				}else if(serv.state == HttpConnector.State.TIMEOUT){		// connect timeout
					StopCoroutine (coroutine);
					httpConnectPhase = 2;
				}else if(serv.state == HttpConnector.State.NOTREACHABLE)	// noconnect
				{
					httpConnectPhase = 2;
				}else if(serv.state == HttpConnector.State.MAINTENANCE)		// maintenance
				{
					gsc.state = GameSystemController.State.MAINTENANCE;
					httpConnectPhase = 0;
				}else if(serv.state == HttpConnector.State.BAN)				// ban
				{
					gsc.state = GameSystemController.State.RETURN_MENU;
					PlayerPrefs.SetInt("ban_user", 1);
					httpConnectPhase = 0;
				}
				// =================================================================
				if (httpConnectPhase == 2) {
					// stamina get start
					serv.setUp (30.0f);
					// The stamina query starts in the same frame the report outcome is seen, so
					// phase 2 polls it from the next frame.
					coroutine = serv.getUserStamina (UserData.Id);
					StartCoroutine (coroutine);
				}
			}else if (httpConnectPhase == 2) {
				if (serv.state == HttpConnector.State.CONNECTING) {			// now connecting

				}else if(serv.state == HttpConnector.State.OK){				// connected
					// stamina get

					string res = serv.getJsonParam (serv.getResponse (),"befor_stamina");
					int num = 0;
					// Positive stamina enables the game-over retry button and moves to phase 3;
					// zero or less sends the player to the STAMINA_ZERO dialog instead.
					if (int.TryParse (res, out num)) {
						UserData.Stamina = num;
						if (UserData.Stamina > 0) {
							setEnabledButton (ref gameover_retry_button, true);
							httpConnectPhase = 3;
						}else{
							gsc.state = GameSystemController.State.STAMINA_ZERO;
							httpConnectPhase = 0;
						}
					} else {
						// An unparsable stamina value saves GAMEOVER_WAIT in preState, so the
						// access retry repeats the report and the stamina query from phase 0.
						preState = gsc.state;
						gsc.state = GameSystemController.State.ERROR_ACCESS;
						httpConnectPhase = 0;
					}
				}else if(serv.state == HttpConnector.State.NG){				// connect response ng
					// Unlike the result flow, an NG stamina reply here ends in ERROR_CHEAT.
					gsc.state = GameSystemController.State.ERROR_CHEAT;
					if (!Debug.isDebugBuild) {
						error_cheat_label.text = "不正なデータが送信されました";
					}else{
						error_cheat_label.text = "E5 :ServRes="+serv.getResponse()+" :UserID="+UserData.Id;
					}
					httpConnectPhase = 0;
				}else if(serv.state == HttpConnector.State.TIMEOUT){		// connect timeout
					StopCoroutine (coroutine);
					preState = gsc.state;
					gsc.state = GameSystemController.State.ERROR_ACCESS;
					httpConnectPhase = 0;
				}else if(serv.state == HttpConnector.State.NOTREACHABLE)	// noconnect
				{
					preState = gsc.state;
					gsc.state = GameSystemController.State.ERROR_NETWORK;
					httpConnectPhase = 0;
				}else if(serv.state == HttpConnector.State.MAINTENANCE)		// maintenance
				{
					gsc.state = GameSystemController.State.MAINTENANCE;
					httpConnectPhase = 0;
				}else if(serv.state == HttpConnector.State.BAN)				// ban
				{
					gsc.state = GameSystemController.State.RETURN_MENU;
					PlayerPrefs.SetInt("ban_user", 1);
					httpConnectPhase = 0;
				}
				if (httpConnectPhase == 3) {
					gameoverWaitFrame = gameoverTextDispWaitFrame;
				}
			}else if (httpConnectPhase == 3 && fadeCtrl.fadealpha >= 1.0f) {
				ShowGameOverDialog ();							// disp gameover
				if ( gameover_dialog.rectTransform.localScale.x >= 1.0f ) {
					httpConnectPhase = 4;
				}
			}
			break;


		// Both buttons shrink the game-over dialog first; retry then goes to RETURN_RETRY with the
		// phase reset.
		case GameSystemController.State.GAMEOVER_RETRY:		// GAMEOVER_RETRY
		case GameSystemController.State.GAMEOVER_MENU:		// GAMEOVER_MENU
			HideGameOverDialog ();							// hidden retry
			break;

		// The stamina-zero dialog pops only after the fade is complete, and its single button
		// leads to the menu.
		case GameSystemController.State.STAMINA_ZERO:		// STAMINA_ZERO
			fadeCtrl.fadeOut();
			if (fadeCtrl.fadealpha >= 1.0f) {
				ShowStaminaZeroDialog ();
			}
			break;

		case GameSystemController.State.STAMINA_ZERO_MENU:
			HideStaminaZeroDialog ();
			break;

		// Retry first calls setUserStamina; only after a reply other than 1 does it fade out and
		// reload the stage.
		case GameSystemController.State.RETURN_RETRY:	// return
			if (httpConnectPhase == 0) {
				// stamina set
				serv.setUp(30.0f);
				// setUserStamina receives the user id and the stage code saved in
				// UserData.StgType.
				coroutine = serv.setUserStamina (UserData.Id, UserData.StgType);
				StartCoroutine (coroutine);

				httpConnectPhase = 1;
			}else	if (httpConnectPhase == 1) {
				if (serv.state == HttpConnector.State.CONNECTING) {			// now connecting

				}else if(serv.state == HttpConnector.State.OK){				// connected
					// stamina set
					int num = 1;
					// The reply must parse as an integer: 1 ends in ERROR_CHEAT, any other integer
					// such as 0 lets the retry go ahead, and a non-integer saves RETURN_RETRY in
					// preState and opens the access dialog.
					if (int.TryParse (serv.getResponse (), out num)) {
						if (num == 1) {
							gsc.state = GameSystemController.State.ERROR_CHEAT;
							if (!Debug.isDebugBuild) {
								error_cheat_label.text = "不正なデータが送信されました";
							}else{
								error_cheat_label.text = "E6 :ServRes="+serv.getResponse()+" :UserID="+UserData.Id;
							}
							httpConnectPhase = 0;
						} else {
							httpConnectPhase = 2;
						}
					}else {
						preState = gsc.state;
						gsc.state = GameSystemController.State.ERROR_ACCESS;
						httpConnectPhase = 0;
					}
				}else if(serv.state == HttpConnector.State.NG){				// connect response ng
					// NG here also ends in ERROR_CHEAT, while timeout and unreachable save
					// RETURN_RETRY in preState so a retry resends setUserStamina.
					gsc.state = GameSystemController.State.ERROR_CHEAT;
					if (!Debug.isDebugBuild) {
						error_cheat_label.text = "不正なデータが送信されました";
					}else{
						error_cheat_label.text = "E7 :ServRes="+serv.getResponse()+" :UserID="+UserData.Id;
					}
					httpConnectPhase = 0;
				}else if(serv.state == HttpConnector.State.TIMEOUT){		// connect timeout
					StopCoroutine (coroutine);
					preState = gsc.state;
					gsc.state = GameSystemController.State.ERROR_ACCESS;
					httpConnectPhase = 0;
				}else if(serv.state == HttpConnector.State.NOTREACHABLE)	// noconnect
				{
					preState = gsc.state;
					gsc.state = GameSystemController.State.ERROR_NETWORK;
					httpConnectPhase = 0;
				}else if(serv.state == HttpConnector.State.MAINTENANCE)		// maintenance
				{
					gsc.state = GameSystemController.State.MAINTENANCE;
					httpConnectPhase = 0;
				}else if(serv.state == HttpConnector.State.BAN)				// ban
				{
					gsc.state = GameSystemController.State.RETURN_MENU;
					PlayerPrefs.SetInt("ban_user", 1);
					httpConnectPhase = 0;
				}
			} else	if (httpConnectPhase >= 2) {
			// gsc.UIReset guards this block so the activity indicator and fade-out start only
			// once, even though the state is handled every frame until the new scene loads.
			if (! gsc.UIReset ) {
					Handheld.StartActivityIndicator();
					fadeCtrl.fadeOut();
					gsc.UIReset = true;
				}
				// The next scene loads only when the fade reports full opacity.
				if (fadeCtrl.fadealpha >= 1.0f) {
					// next child
					NextLoadLevel();
				}
			}
			break;

		// Menu return skips the server and just fades out and loads TopMenu, with the same UIReset
		// guard.
		case GameSystemController.State.RETURN_MENU:	// menu
			if (! gsc.UIReset ) {
				Handheld.StartActivityIndicator();
				fadeCtrl.fadeOut();
				gsc.UIReset = true;
			}
			if (fadeCtrl.fadealpha >= 1.0f) {
				// next child
				NextLoadLevel();
			}
			break;
		default:
			// normal
			break;
		}

		// Set at the end of the first Update, which turns on the device pause handling in
		// OnApplicationPause.
		devicePauseChkFlg = true;

	}


	//// Score Display
	private void SetUILabel()
	{
		// state =================================================
		if ( gsc.state != GameSystemController.State.MAINTENANCE &&
			gsc.state != GameSystemController.State.GAMEOVER &&
			gsc.state != GameSystemController.State.GAMEOVER_WAIT &&
			gsc.state != GameSystemController.State.GAMEOVER_RETRY &&
			gsc.state != GameSystemController.State.GAMEOVER_MENU )
		{
			// timer
			int[] ts = serv.getDivideTime (gsc.playTimer);
			// SetUILabel splits gsc.playTimer with serv.getDivideTime into minute, second and
			// sub-second parts printed with two digits each, and writes the three coin counts with
			// four digits, so 7 coins read 0007.
			minute_text.text = string.Format ("{0:00}", ts [0]);				// minute
			second_text.text = string.Format ("{0:00}", ts [1]);				// second
			mirisecond_text.text = string.Format ("{0:00}", ts [2]);			// mirisecond

			// coin g
			if (gsc.CoinG >= LimitCoinMax && LimitParameterMax) {
				// With LimitParameterMax on, counts of 9999 or more are shown as 9999; the same
				// cap is used for scoring and for the upload.
				coin_gold_text.text = "9999";  // total coin
			} else {
				coin_gold_text.text = gsc.CoinG.ToString ("0000");  // total coin
			}

			// coin s
			if (gsc.CoinS >= LimitCoinMax && LimitParameterMax) {
				coin_silver_text.text = "9999";  // total coin
			} else {
				coin_silver_text.text = gsc.CoinS.ToString ("0000");  // total coin
			}

			// coin c
			if (gsc.CoinC >= LimitCoinMax && LimitParameterMax) {
				coin_bronze_text.text = "9999";  // total coin
			} else {
				coin_bronze_text.text = gsc.CoinC.ToString ("0000");  // total coin
			}
		}
	}

	// player life
	private void LifeToggleOff(int num)
	{
		// LifeToggleOff hides icons for lost lives; challenge mode has one icon, index 2, hidden
		// when life is 0 or less.
		if (ChallengeFlag) {
			if (num <= 0) {
				Life [2].gameObject.SetActive (false);
			}
		} else {
			// Story mode hides from the last index down to num, so with three icons and num 1,
			// indices 2 and 1 are hidden and index 0 stays; this method never shows an icon again.
			for (int i = Life.Length - 1; num <= i; i--) {
				Life [i].gameObject.SetActive (false);
			}
		}
	}
	/// <summary>
	/// LifeToggleOn shows icons 0 to num - 1 in story mode.
	/// </summary>
	private void LifeToggleOn(int num)
	{
		if (ChallengeFlag) {
			if (num <= 0 ) {
				Life [2].gameObject.SetActive (true);
			}
		} else {
			for (int i = 0; i < num; i++) {
				Life [i].gameObject.SetActive (true);
			}
		}
	}

	// dash jump button display
	private void DashJumpBtnToggle()
	{
		// Button visuals mirror gsc.DashFlg and gsc.JumpFlg on each frame.
		dash_button.gameObject.SetActive( gsc.DashFlg );
		jump_button.gameObject.SetActive( gsc.JumpFlg );
	}

	// next level load
	private void NextLoadLevel()
	{
		// NextLoadLevel maps the stage code back to a scene for a retry, so the challenge code 100
		// reloads sc5 and an unknown code falls back to TopMenu; every other state goes to
		// TopMenu.
		if (gsc.state == GameSystemController.State.RETURN_RETRY) {
			// retry
			if (UserData.StgType == 1) {
				Application.LoadLevel ("sc1");
			} else if (UserData.StgType == 2) {
				Application.LoadLevel ("sc2");
			} else if (UserData.StgType == 3) {
				Application.LoadLevel ("sc3");
			} else if (UserData.StgType == 4) {
				Application.LoadLevel ("sc4");
			} else if (UserData.StgType == 100) {
				Application.LoadLevel ("sc5");
			} else {
				Application.LoadLevel ("TopMenu");
			}
		}else if (gsc.state == GameSystemController.State.RETURN_MENU) {
			// menu
			Application.LoadLevel ("TopMenu");
		}else{
			// prevent
			Application.LoadLevel ("TopMenu");
		}
	}

	// pasue trigger
	void OnApplicationPause()
	{
		// Pause messages from the device open the give-up dialog only after the first Update has
		// run, through the same path as the pause button with the device flag set.
		if (devicePauseChkFlg) {
			OnClickPause(true);
		}
	}

	// pause click ====================================
	public void OnClickPause(bool deviceCallFlg = false)
	{
		// Pausing is allowed only while PLAYING or in the enum's default state; freezing
		// Time.timeScale stops time-scaled gameplay while Update keeps animating the dialog.
		if (gsc.state == GameSystemController.State.PLAYING || gsc.state == default(GameSystemController.State) ) {
			Time.timeScale = 0.0f;
			if ( deviceCallFlg ) {
				// The device-triggered text differs from the button text only by a trailing
				// period.
				pause_label.text = "ギブアップしますか？.";
			} else {
				pause_label.text = "ギブアップしますか？";
			}

			gsc.state = GameSystemController.State.PAUSE;
			gsc.GiveUpFlg = true;
			ssc.ButtonSE ();
		}
	}

	// giveup dialog button click ================
	public void OnClickGiveUp()
	{
		// Clicks are ignored until the pause dialog has fully popped open, which also blocks a
		// second choice while it is shrinking.
		if (pause_dialog.rectTransform.localScale.x < 1.0f) {
			// under_scale_on_Anim;
			return;
		}
		if (gsc.state != GameSystemController.State.PAUSE_GIVEUP) {
			gsc.state = GameSystemController.State.PAUSE_GIVEUP;
			// Give-up restores the normal time scale at once; HidePauseDialog then shrinks the
			// dialog and switches to RETURN_MENU.
			Time.timeScale = 1.0f;
			ssc.ButtonSE ();
		}
	}

	// cencel dialog button click ================
	public void OnClickGiveUpCancel()
	{
		if (pause_dialog.rectTransform.localScale.x < 1.0f) {
			// under_scale_on_Anim;
			return;
		}
		// Cancel leaves time frozen; HidePauseDialog restores it after the dialog has shrunk to 0.
		if (gsc.state != GameSystemController.State.PAUSE_CANCEL) {
			gsc.state = GameSystemController.State.PAUSE_CANCEL;
			ssc.ButtonSE ();
		}
	}

	// pause dialog display
	private void ShowPauseDialog()
	{
		// The dark background is switched on each frame, and PopCalc grows the dialog by one step
		// per frame until its x scale reaches 1.
		bg_dialog.gameObject.SetActive (true);
		if (pause_dialog.rectTransform.localScale.x < 1.0f) {
			PopCalc (ref pause_dialog, 1);
		}
	}

	// hidden pause dialog
	private void HidePauseDialog()
	{
		// Shrinking comes first; the give-up or cancel choice is applied in the first frame after
		// the scale has reached 0.
		if (pause_dialog.rectTransform.localScale.x > 0.0f) {
			PopCalc (ref pause_dialog, -1);
		}else	if (gsc.state == GameSystemController.State.PAUSE_GIVEUP) {
			// giveup
			if (gsc.state != GameSystemController.State.RETURN_MENU) {
				gsc.state = GameSystemController.State.RETURN_MENU;
			}
		}else	if (gsc.state == GameSystemController.State.PAUSE_CANCEL) {
			// cancel
			gsc.GiveUpFlg = false;
			bg_dialog.gameObject.SetActive (false);
			// Cancel clears GiveUpFlg, hides the background and resumes play with the time scale
			// back to 1.
			gsc.state = GameSystemController.State.PLAYING;										// playing
			Time.timeScale = 1.0f;																// timescale
		}
	}


	//; result click ====================================

	// retry button click ========================
	public void OnClickRetry()
	{
		// Result buttons ignore clicks while the result dialog's x scale is below 1.
		if (result_dialog.rectTransform.localScale.x < 1.0f) {
			// under_scale_on_Anim;
			return;
		}
		if (gsc.state != GameSystemController.State.RESULT_RETRY) {
			gsc.state = GameSystemController.State.RESULT_RETRY;
			ssc.ButtonSE ();
		}
	}

	// menu button click ========================
	public void OnClickMenu()
	{
		if (result_dialog.rectTransform.localScale.x < 1.0f) {
			// under_scale_on_Anim;
			return;
		}
		if (gsc.state != GameSystemController.State.RESULT_MENU) {
			gsc.state = GameSystemController.State.RESULT_MENU;
			ssc.ButtonSE ();
		}
	}

	// watch_ad action
	public void OnClickWatchAd()
	{
		// Watching an ad stores watchAdFlg = 1 in PlayerPrefs, saves it at once and then leaves
		// through the same RESULT_MENU path as the menu button.
		if (result_dialog.rectTransform.localScale.x < 1.0f) {
			// under_scale_on_Anim;
			return;
		}
		if (gsc.state != GameSystemController.State.RESULT_MENU) {
			PlayerPrefs.SetInt("watchAdFlg" , 1);
			PlayerPrefs.Save();
			gsc.state = GameSystemController.State.RESULT_MENU;
			ssc.ButtonSE ();
		}
	}

	// result dialog display
	private void ShowResultDialog()
	{
		bg_dialog.gameObject.SetActive (true);												// bg dialog

		// The time text is rewritten on each call, so it follows gsc.playTimer while the dialog is
		// popping.
		int[] ts = serv.getDivideTime (gsc.playTimer);
		result_minute_text.text = string.Format ("{0:00}", ts [0]);				// minute
		result_second_text.text = string.Format ("{0:00}", ts [1]);				// second
		result_mirisecond_text.text = string.Format ("{0:00}", ts [2]);			// mirisecond

		if (result_dialog.rectTransform.localScale.x < 1.0f) {
			PopCalc (ref result_dialog, 1);									// dialog scale
		}
	}

	// hidden result dialog
	private void HideResultDialog()
	{
		// Header and buttons are hidden at once; the dialog itself shrinks over the next frames.
		result_header_container.gameObject.SetActive (false);
		result_meta_header.gameObject.SetActive (false);
		if ( SocialButtonFlag ){
			social_button_container.SetActive (false);						// hidden social
		}
		result_footer_container.SetActive (false);							// hidden button

		if (result_dialog.rectTransform.localScale.x > 0.0f) {
			PopCalc (ref result_dialog, -1);									// dialog scale
		}else	if (gsc.state == GameSystemController.State.RESULT_RETRY) {
			if (gsc.state != GameSystemController.State.RETURN_RETRY) {
				// Resetting the phase lets RETURN_RETRY start its stamina request from phase 0.
				httpConnectPhase = 0;
				gsc.state = GameSystemController.State.RETURN_RETRY;
			}
		}else	if (gsc.state == GameSystemController.State.RESULT_MENU) {
			if (gsc.state != GameSystemController.State.RETURN_MENU) {
				gsc.state = GameSystemController.State.RETURN_MENU;
			}
		}
	}

	// error network dialog display
	private void ShowErrorNetworkDialog()
	{
		bg_dialog.gameObject.SetActive (true);												// bg dialog

		if (error_network_dialog.rectTransform.localScale.x < 1.0f) {
			PopCalc (ref error_network_dialog, 1);											// dialog scale
		}
	}

	// hidden error network dialog
	private void HideErrorNetworkDialog()
	{
		// The network dialog shrinks first; retry then resets the phase and returns to preState,
		// which restarts that flow's request chain.
		if (error_network_dialog.rectTransform.localScale.x > 0.0f) {
			PopCalc (ref error_network_dialog, -1);											// dialog scale
		}else	if (gsc.state == GameSystemController.State.ERROR_NETWORK_RETRY) {
			// retry
			httpConnectPhase = 0;
			gsc.state = preState;
		}else	if (gsc.state == GameSystemController.State.ERROR_NETWORK_MENU) {
			// menu
			if (gsc.state != GameSystemController.State.RETURN_MENU) {
				gsc.state = GameSystemController.State.RETURN_MENU;
			}
		}
	}

	// retry button click ========================
	public void OnClickErrorNetworkRetry()
	{
		// Like the other dialog buttons, these ignore clicks until the dialog is fully open and
		// play the button sound only on a state change.
		if (error_network_dialog.rectTransform.localScale.x < 1.0f) {
			// under_scale_on_Anim;
			return;
		}
		if (gsc.state != GameSystemController.State.ERROR_NETWORK_RETRY) {
			gsc.state = GameSystemController.State.ERROR_NETWORK_RETRY;
			ssc.ButtonSE ();
		}
	}

	// menu button click ========================
	public void OnClickErrorNetworkMenu()
	{
		if (error_network_dialog.rectTransform.localScale.x < 1.0f) {
			// under_scale_on_Anim;
			return;
		}
		if (gsc.state != GameSystemController.State.ERROR_NETWORK_MENU) {
			gsc.state = GameSystemController.State.ERROR_NETWORK_MENU;
			ssc.ButtonSE ();
		}
	}

	// error access dialog display
	private void ShowErrorAccessDialog()
	{
		bg_dialog.gameObject.SetActive (true);												// bg dialog

		if (error_access_dialog.rectTransform.localScale.x < 1.0f) {
			PopCalc (ref error_access_dialog, 1);											// dialog scale
		}
	}

	// hidden error access dialog
	private void HideErrorAccessDialog()
	{
		if (error_access_dialog.rectTransform.localScale.x > 0.0f) {
			PopCalc (ref error_access_dialog, -1);											// dialog scale
		}else	if (gsc.state == GameSystemController.State.ERROR_ACCESS_RETRY) {
			// retry
			httpConnectPhase = 0;
			// Access retry goes back to the state saved when the error happened, which restarts
			// that flow from phase 0.
			gsc.state = preState;
		}else	if (gsc.state == GameSystemController.State.ERROR_ACCESS_MENU) {
			// menu
			if (gsc.state != GameSystemController.State.RETURN_MENU) {
				gsc.state = GameSystemController.State.RETURN_MENU;
			}
		}
	}

	// retry button click ========================
	public void OnClickErrorAccessRetry()
	{
		if (error_access_dialog.rectTransform.localScale.x < 1.0f) {
			// under_scale_on_Anim;
			return;
		}
		if (gsc.state != GameSystemController.State.ERROR_ACCESS_RETRY) {
			gsc.state = GameSystemController.State.ERROR_ACCESS_RETRY;
			ssc.ButtonSE ();
		}
	}

	// menu button click ========================
	public void OnClickErrorAccessMenu()
	{
		if (error_access_dialog.rectTransform.localScale.x < 1.0f) {
			// under_scale_on_Anim;
			return;
		}
		if (gsc.state != GameSystemController.State.ERROR_ACCESS_MENU) {
			gsc.state = GameSystemController.State.ERROR_ACCESS_MENU;
			ssc.ButtonSE ();
		}
	}

	// error cheat dialog display
	private void ShowErrorCheatDialog()
	{
		// ERROR_CHEAT offers only a menu exit; the label text was set by whichever branch raised
		// the state.
		bg_dialog.gameObject.SetActive (true);												// bg dialog

		if (error_cheat_dialog.rectTransform.localScale.x < 1.0f) {
			PopCalc (ref error_cheat_dialog, 1);											// dialog scale
		}
	}

	// hidden error cheat dialog
	private void HideErrorCheatDialog()
	{
		if (error_cheat_dialog.rectTransform.localScale.x > 0.0f) {
			PopCalc (ref error_cheat_dialog, -1);											// dialog scale
		}else	if (gsc.state == GameSystemController.State.ERROR_CHEAT_MENU) {
			// menu
			if (gsc.state != GameSystemController.State.RETURN_MENU) {
				gsc.state = GameSystemController.State.RETURN_MENU;
			}
		}
	}

	// menu button click ========================
	public void OnClickErrorCheatMenu()
	{
		if (error_cheat_dialog.rectTransform.localScale.x < 1.0f) {
			// under_scale_on_Anim;
			return;
		}
		if (gsc.state != GameSystemController.State.ERROR_CHEAT_MENU) {
			gsc.state = GameSystemController.State.ERROR_CHEAT_MENU;
			ssc.ButtonSE ();
		}
	}

	// maintenance dialog display
	private void ShowMaintenanceDialog()
	{
		// Maintenance, like ERROR_CHEAT, has only a menu exit.
		bg_dialog.gameObject.SetActive (true);												// bg dialog

		if (maintenance_dialog.rectTransform.localScale.x < 1.0f) {
			PopCalc (ref maintenance_dialog, 1);											// dialog scale
		}
	}

	// hidden maintenance dialog
	private void HideMaintenanceDialog()
	{
		if (maintenance_dialog.rectTransform.localScale.x > 0.0f) {
			PopCalc (ref maintenance_dialog, -1);											// dialog scale
		}else	if (gsc.state == GameSystemController.State.MAINTENANCE_MENU) {
			// menu
			if (gsc.state != GameSystemController.State.RETURN_MENU) {
				gsc.state = GameSystemController.State.RETURN_MENU;
			}
		}
	}

	// menu button click ========================
	public void OnClickMaintenanceMenu()
	{
		if (maintenance_dialog.rectTransform.localScale.x < 1.0f) {
			// under_scale_on_Anim;
			return;
		}
		if (gsc.state != GameSystemController.State.MAINTENANCE_MENU) {
			gsc.state = GameSystemController.State.MAINTENANCE_MENU;
			ssc.ButtonSE ();
		}
	}


	// stamina zero dialog display
	private void ShowStaminaZeroDialog()
	{
		bg_dialog.gameObject.SetActive (true);												// bg dialog

		if (stamina_zero_dialog.rectTransform.localScale.x < 1.0f) {
			PopCalc (ref stamina_zero_dialog, 1);											// dialog scale
		}
	}

	// hidden stamina zero dialog
	private void HideStaminaZeroDialog()
	{
		// The stamina-zero dialog also shrinks first and then returns to the menu.
		if (stamina_zero_dialog.rectTransform.localScale.x > 0.0f) {
			PopCalc (ref stamina_zero_dialog, -1);											// dialog scale
		}else	if (gsc.state == GameSystemController.State.STAMINA_ZERO_MENU) {
			// menu
			if (gsc.state != GameSystemController.State.RETURN_MENU) {
				gsc.state = GameSystemController.State.RETURN_MENU;
			}
		}
	}

	// menu button click ========================
	public void OnClickStaminaZeroMenu()
	{
		if (stamina_zero_dialog.rectTransform.localScale.x < 1.0f) {
			// under_scale_on_Anim;
			return;
		}
		if (gsc.state != GameSystemController.State.STAMINA_ZERO_MENU) {
			gsc.state = GameSystemController.State.STAMINA_ZERO_MENU;
			ssc.ButtonSE ();
		}
	}


	// gameover dialog display
	private void ShowGameOverDialog()
	{
		// Pops the game-over dialog one step per call; GAMEOVER_WAIT watches its scale to reach
		// phase 4.
		bg_dialog.gameObject.SetActive (true);												// bg dialog

		if (gameover_dialog.rectTransform.localScale.x < 1.0f) {
			PopCalc (ref gameover_dialog, 1);											// dialog scale
		}
	}

	// hidden gameover dialog
	private void HideGameOverDialog()
	{
		// The game-over dialog shrinks first; retry and menu then take the same return paths as
		// the result dialog.
		if (gameover_dialog.rectTransform.localScale.x > 0.0f) {
			PopCalc (ref gameover_dialog, -1);											// dialog scale
		}else	if (gsc.state == GameSystemController.State.GAMEOVER_RETRY) {
			if (gsc.state != GameSystemController.State.RETURN_RETRY) {
				// Resetting the phase lets RETURN_RETRY send setUserStamina from phase 0.
				httpConnectPhase = 0;
				gsc.state = GameSystemController.State.RETURN_RETRY;
			}
		}else	if (gsc.state == GameSystemController.State.GAMEOVER_MENU) {
			if (gsc.state != GameSystemController.State.RETURN_MENU) {
				gsc.state = GameSystemController.State.RETURN_MENU;
			}
		}
	}

	// retry button click ========================
	public void OnClickGameOverRetry()
	{
		// Game-over buttons stay inert until the dialog has fully popped, which GAMEOVER_WAIT only
		// allows after the fade.
		if (gameover_dialog.rectTransform.localScale.x < 1.0f) {
			// under_scale_on_Anim;
			return;
		}
		if (gsc.state != GameSystemController.State.GAMEOVER_RETRY) {
			gsc.state = GameSystemController.State.GAMEOVER_RETRY;
			ssc.ButtonSE ();
		}
	}

	// menu button click ========================
	public void OnClickGameOverMenu()
	{
		if (gameover_dialog.rectTransform.localScale.x < 1.0f) {
			// under_scale_on_Anim;
			return;
		}
		if (gsc.state != GameSystemController.State.GAMEOVER_MENU) {
			gsc.state = GameSystemController.State.GAMEOVER_MENU;
			ssc.ButtonSE ();
		}
	}

	// social button click ========================
	public void OnClickSocialShare()
	{
		// Shares the on-screen total in UserData.Score, which is 0 until clearEffect adds the
		// score rows.
		StartCoroutine(serv.SocialShare(UserData.Score));
		ssc.ButtonSE ();
	}



	// opend dialog
	private void PopCalc (ref Image dialog, int popDir)
	{
		// PopCalc moves each axis of the scale by popDir / dialogPopFrame and clamps it to 0..1;
		// with dialogPopFrame 8 and popDir 1 a dialog goes 0, 0.125, 0.25 up to 1 in eight calls,
		// and popDir -1 reverses it.
		float n = popDir * (1.0f / dialogPopFrame);
		Vector3 m = new Vector3 (Mathf.Clamp01 (dialog.rectTransform.localScale.x + n), Mathf.Clamp01 (dialog.rectTransform.localScale.y + n), Mathf.Clamp01 (dialog.rectTransform.localScale.z + n));
		dialog.rectTransform.localScale = m;
	}

	// skip score calc
	public void OnClickSkipScoreCalc()
	{
		// Skip only works during CLEAR_EFFECT; the flag then stays set for the rest of the scene.
		if (gsc.state == GameSystemController.State.CLEAR_EFFECT) {
			effectSkipFlg = true;
		}
	}

	// skip gameover
	public void OnClickSkipGameOver()
	{
		// Skipping the game-over text jumps straight to GAMEOVER_WAIT with the phase at 0, which
		// starts the report request on the next frame.
		if (gsc.state == GameSystemController.State.GAMEOVER ) {
			httpConnectPhase = 0;
			gsc.state = GameSystemController.State.GAMEOVER_WAIT;
		}
	}


	// set button active
	private void setEnabledButton (ref Image btn, bool enabledFlg)
	{
		// The Image component and its GameObject are switched together, so a disabled button is
		// hidden and receives no clicks.
		if (enabledFlg) {
			btn.enabled = true;
			btn.gameObject.SetActive (true);
		} else {
			btn.enabled = false;
			btn.gameObject.SetActive (false);
		}
	}

	// execute function
	private void RunSet()
	{
		// Only challenge runs show the run distance, truncated to two decimals, so 123.456 shows
		// as 123.45.
		if (ChallengeFlag) {
			float divRunning = getRunningDistDivRate (gsc.PlayerMovDist);
			if (divRunning >= LimitRunMax && LimitParameterMax) {
				run_distance_text.text = "999999.99";
			} else {
				run_distance_text.text = divRunning.ToString (".00");
			}
		}
	}
	private void JumpSet()
	{
		// Jump distance is the raw flying distance divided by JumpDivRate and truncated, printed
		// with at least three integer digits, so 10 becomes 003.33.
		float div = getFlyingDistDivRate (gsc.FlyingDist);
		if (div >= LimitJumpMax && LimitParameterMax) {
			distance_text.text = "999.99";
		} else {
			distance_text.text = div.ToString ("000.00");				// jump distance
		}
}
	private void SpeedSet()
	{
		// Speed 0..100 maps to 0..1 for both slider and colour; speed 45 gives 0.45, between the
		// yellow key at 0.3 and the green key at 0.6.
		float num = Mathf.Clamp01 (gsc.Speed / 100.0f);					// 0-100 to 0-1
		speed_slider.value = num;										// speed set

		BarGraSet(num);													// speed gra
	}

	// initialize mini map
	private void MiniMapInit()
	{
		// Challenge runs have no mini map and hide the map bar when it exists.
		if (ChallengeFlag) {
			GameObject mapBarObj = GameObject.Find ("CanvasGameUI/MapBar");							// object map
			if (mapBarObj != null) {
				map_slider = mapBarObj.GetComponent<Slider> ();										//  map slider
				map_slider.gameObject.SetActive (false);
			}
		} else {
			GoalObj = GameObject.Find ("CheckPointAll/goalPointP");							// object goal
			// PlayerTop's x at scene start becomes the origin, and MiniMapSet later reads the same
			// object's current x as the player's position.
			StartObj = GameObject.Find ("PlayerTop");										// object start
			CHStartPosX = CHGoalPosX = 0.0f;
			if (StartObj != null) {
				CHStartPosX = StartObj.transform.position.x;									// start x position
			}if (GoalObj != null) {
				map_slider = GameObject.Find ("CanvasGameUI/MapBar").GetComponent<Slider> ();	//  map slider
				map_frame = GameObject.Find ("CanvasGameUI/MapBar/MapBarFrame").GetComponent<Image> ();	// map frame
				map_star = GameObject.Find ("CanvasGameUI/MapBar/MapBarFrame/MapBarStar").GetComponent<Image> ();	// map star
				if (map_slider != null && map_frame != null && map_star != null) {
					// The span is only set when all the map parts were found, and MiniMapSet
					// checks the same three parts before moving the star.
					CHGoalPosX = GoalObj.transform.position.x - CHStartPosX;									// goal x position
				}
			}
		}
	}

	// mini map update
	private void MiniMapSet()
	{
		if (! ChallengeFlag) {
			float relX = StartObj.transform.position.x - CHStartPosX;									// relative x
			// Progress is the offset from the start divided by the span, clamped to 0..1: start 0,
			// goal 200 and player at 50 give 0.25, which on a 400-wide frame puts the star at x
			// 100.
			float num = Mathf.Clamp01 (relX / CHGoalPosX);												// 0-1
			if (map_slider != null && map_frame != null && map_star != null) {
				float posX = map_frame.rectTransform.sizeDelta.x * num;									// position x
				map_slider.value = num;																	// star position
				map_star.rectTransform.anchoredPosition = new Vector2 (posX, map_star.rectTransform.anchoredPosition.y);				// map star
			}
		}
	}

	// initialize bar graduation
	private void BarGraInit()
	{
		dash_bar_fill = GameObject.Find ("CanvasGameUI/DashBar/DashBarGauge/Fill").GetComponent<Image> ();

		// Colour keys run red at 0, yellow at 0.3, green at 0.6 and blue at 1; both alpha keys are
		// 1, so the fill stays opaque.
		Dash1Grad = new GradientColorKey[4];							// color 1st
		Dash1Grad[0].color = Color.red;									// color set
		Dash1Grad[0].time = 0.0f;										// gradation position
		Dash1Grad[1].color = Color.yellow;
		Dash1Grad[1].time = 0.3f;
		Dash1Grad[2].color = Color.green;
		Dash1Grad[2].time = 0.6f;
		Dash1Grad[3].color = Color.blue;
		Dash1Grad[3].time = 1.0f;
	
		Dash2Grad = new GradientAlphaKey[2];							// color 2nd
		Dash2Grad[0].alpha = 1.0f;										// color set
		Dash2Grad[0].time = 0.0f;										// gradation position
		Dash2Grad[1].alpha = 1.0f;
		Dash2Grad[1].time = 1.0f;

		dash_gg = new Gradient();										// all set color and alpha
		dash_gg.SetKeys(Dash1Grad, Dash2Grad);							// gg to gra
	}
	/// <summary>
	/// Samples the gradient at the 0..1 speed value passed by SpeedSet.
	/// </summary>
	private void BarGraSet(float fnum)
	{
		dash_bar_fill.color = dash_gg.Evaluate(fnum);
	}

	// jump distance calc and set
	private float getFlyingDistDivRate(float flyingDist)
	{
		// Truncates to two decimals after dividing by JumpDivRate: 10 gives 1000 / 3 = 333.33,
		// floored to 333, then 3.33.
		return (float)System.Math.Floor ((flyingDist * 100) / JumpDivRate) / 100;
	}

	// running distance calc and set
	private float getRunningDistDivRate(float runningDist)
	{
		// Same truncation without a divisor: 123.456 gives 12345.6, floored to 12345, then 123.45.
		return (float)System.Math.Floor ((runningDist * 100) / 1.0f) / 100.0f;
	}

	// スタートカウントチェック=====================================================================
	private void StartCountCheck()
	{
		// テキスト表示の指示があったら表示させる
		if (gsc.StartCount != null && gsc.StartCount != string.Empty ) {

			// スタートカウントの表示
			count_down_start_text.text = gsc.StartCount;
			// The start text and its colour come straight from gsc; an empty or null StartCount
			// leaves the last text in place.
			count_down_start_text.color = gsc.StartCountCol;
		}
	}

	// リスタートカウントチェック =====================================================================
	private void ReStartCountCheck()
	{
		// The restart countdown is shown only while PLAYING with gsc.ReverseFlg set and a usable
		// ReStartCount; any other state hides it.
		if (gsc.state == GameSystemController.State.PLAYING) {
			// リスタート
			if (gsc.ReverseFlg) {
				if (gsc.ReStartCount != null && gsc.ReStartCount != string.Empty) {
					// The count must split on '.' into exactly two parts, so 3.45 shows 3 and 45;
					// any other shape hides the countdown, while an empty string leaves it as it
					// was.
					string[] stCount = gsc.ReStartCount.Split ('.');
					if (stCount.Length == 2) {
						// The label depends on whether more than one life remains, choosing
						// between the restart text and the game-over text.
						if (gsc.Life > 1) {
							count_down_restart_label.text = "再スタートまで";
						} else {
							count_down_restart_label.text = "ゲームオーバーまで";
						}
						count_down_restart_second_text.text = stCount [0];
						count_down_restart_mirisecond_text.text = stCount [1];
						count_down_restart.gameObject.SetActive (true);
					} else {
						count_down_restart.gameObject.SetActive (false);
					}
				}
			} else {
				count_down_restart.gameObject.SetActive (false);
			}
		} else {
			count_down_restart.gameObject.SetActive (false);
		}
	}

	// server result post ==================================================================
	private void postResult()
	{
		// cheat check
		bool checkPointFlg = gsc.checkPointGet();
		// postResult posts only when gsc.checkPointGet passes and both the user id and the server
		// time are present; otherwise it raises ERROR_CHEAT and resets the phase so nothing more
		// is polled.
		if (!checkPointFlg || UserData.Id == null || serverTime == null)
		{
			gsc.state = GameSystemController.State.ERROR_CHEAT;
			if (!Debug.isDebugBuild) {
				error_cheat_label.text = "不正なエラーが発生しました";
			} else {
				// The debug text lists the stage code, whether each of the four checkpoints was
				// entered, the server time and the user id.
				int z1 = (gsc.ChkPt [0].Entry == true) ? 1 : 0;
				int z2 = (gsc.ChkPt [1].Entry == true) ? 1 : 0;
				int z3 = (gsc.ChkPt [2].Entry == true) ? 1 : 0;
				int z4 = (gsc.ChkPt [3].Entry == true) ? 1 : 0;
				error_cheat_label.text = "CHEAT:" + UserData.StgType + ":cp1=" + z1 + ":cp2=" + z2 + ":cp3=" + z3 + ":cp4=" + z4 + ":sTime=" + serverTime + ":" + UserData.Id;
			}
			httpConnectPhase = 0;
		} else {

			// Coin counts for the final score are capped as on the HUD.
			int CP4_CG = 0;	// coin score
			int CP4_CS = 0;
			int CP4_CC = 0;

			if (gsc.CoinG >= LimitCoinMax && LimitParameterMax) {
				CP4_CG = LimitCoinMax;
			} else {
				CP4_CG = gsc.CoinG;
			}
			if (gsc.CoinS >= LimitCoinMax && LimitParameterMax) {
				CP4_CS = LimitCoinMax;
			} else {
				CP4_CS = gsc.CoinS;
			}
			if (gsc.CoinC >= LimitCoinMax && LimitParameterMax) {
				CP4_CC = LimitCoinMax;
			} else {
				CP4_CC = gsc.CoinC;
			}

			// The remaining life count is sent and scored as it stands.
			int CP4_LF = gsc.Life;		// life

			// jump dist
			float CP4_DD = getFlyingDistDivRate (gsc.FlyingDist);					// jump distance

			if (CP4_DD >= LimitJumpMax && LimitParameterMax) {
				CP4_DD = LimitJumpMax;
			}
			// The jump distance goes through a string and back before scoring; the same string is
			// sent as jd, so the jump score is derived from the text that is uploaded.
			string cal4_jd = "" + CP4_DD;
			// The jump score is the truncated distance times JumpRate, floored: 3.33 gives 33.
			float CP4_JP = float.Parse(cal4_jd) * JumpRate;	// jump score
			int jumpScore = (int)System.Math.Floor(CP4_JP);


			// run distance
			string CP4_DDR = string.Empty;
			int CP4_DDRR = 0;
			// Run distance is only filled in for challenge runs: the capped text for mg and its
			// floor for mgp, so 123.45 gives 123.
			if (ChallengeFlag) {
				float CP4_XD = getRunningDistDivRate (gsc.PlayerMovDist);					// mov distance
				if (CP4_XD >= LimitRunMax && LimitParameterMax) {
					CP4_DDR = "999999.99";
					CP4_DDRR = 999999;
				} else {
					CP4_DDR = "" + CP4_XD;
					CP4_DDRR = (int)System.Math.Floor (CP4_XD);
				}
			}

			// time
			int[] ts;
			int[] tsCp1;
			int[] tsCp2;
			int[] tsCp3;
			int[] tsCp4;
			// Checkpoint entries hold cumulative values, so each section's time and coins are the
			// difference from the previous checkpoint.
			GameSystemController.CheckPoint[] checkPointAry = gsc.ChkPt;
			// Challenge runs send zero for every time field.
			if (ChallengeFlag) {
				ts = serv.getDivideTime (0.0f);												// time
				tsCp1 = serv.getDivideTime (0.0f);											// time
				tsCp2 = serv.getDivideTime (0.0f);											// time
				tsCp3 = serv.getDivideTime (0.0f);											// time
				tsCp4 = serv.getDivideTime (0.0f);											// time
			} else {
				ts = serv.getDivideTime (gsc.playTimer);									// time
				tsCp1 = serv.getDivideTime (checkPointAry [0].CheckTime);					// time
				// Section times come from differences: checkpoint times 30, 75, 110 and 160 give
				// sections 30, 45, 35 and 50.
				tsCp2 = serv.getDivideTime (checkPointAry [1].CheckTime - checkPointAry [0].CheckTime);		// time
				tsCp3 = serv.getDivideTime (checkPointAry [2].CheckTime - checkPointAry [1].CheckTime);		// time
				tsCp4 = serv.getDivideTime (checkPointAry [3].CheckTime - checkPointAry [2].CheckTime);		// time
			}

			// total score
			int CP1_P = checkPointAry[0].CoinG * CoinGRate + checkPointAry [0].CoinS * CoinSRate + checkPointAry [0].CoinC * CoinCRate;			// cp1 points
			int CP2_P = (checkPointAry [1].CoinG - checkPointAry [0].CoinG) * CoinGRate + (checkPointAry [1].CoinS - checkPointAry [0].CoinS) * CoinSRate + (checkPointAry [1].CoinC - checkPointAry [0].CoinC) * CoinCRate;		// cp2 points
			int CP3_P = (checkPointAry [2].CoinG - checkPointAry [1].CoinG) * CoinGRate + (checkPointAry [2].CoinS - checkPointAry [1].CoinS) * CoinSRate + (checkPointAry [2].CoinC - checkPointAry [1].CoinC) * CoinCRate;		// cp3 points
			int CP4_P = (checkPointAry [3].CoinG - checkPointAry [2].CoinG) * CoinGRate + (checkPointAry [3].CoinS - checkPointAry [2].CoinS) * CoinSRate + (checkPointAry [3].CoinC - checkPointAry [2].CoinC) * CoinCRate;		// cp4 points
			// CP4_TP scores the capped current counts; the section points add up to the points for
			// checkpoint 4's counts, and a debug build logs a marker when that sum differs from
			// CP4_TP.
			int CP4_TP = CP4_CG * CoinGRate + CP4_CS * CoinSRate + CP4_CC * CoinCRate;

			// cheat total check
			if (Debug.isDebugBuild) {
				if (CP1_P + CP2_P + CP3_P + CP4_P != CP4_TP) {
					MyDebug.Log("-!!!!!0-----");
				}
				MyDebug.Log("-!!!!!1-----" + CP4_CG + ":" + CP4_CS + ":" + CP4_CC + ":");
				MyDebug.Log("-!!!!!2-----" + checkPointAry [0].CoinG + ":" + checkPointAry [1].CoinG + ":" + checkPointAry [2].CoinG + ":" + checkPointAry [3].CoinG);
				MyDebug.Log("-!!!!!3-----" + checkPointAry [0].CoinS + ":" + checkPointAry [1].CoinS + ":" + checkPointAry [2].CoinS + ":" + checkPointAry [3].CoinS);
				MyDebug.Log("-!!!!!4-----" + checkPointAry [0].CoinC + ":" + checkPointAry [1].CoinC + ":" + checkPointAry [2].CoinC + ":" + checkPointAry [3].CoinC);
				MyDebug.Log("-!!!!!5-----" + CP1_P + ":" + CP2_P + ":" + CP3_P + ":" + CP4_P + ":" + CP4_TP);

				MyDebug.Log("jump_distance:" + cal4_jd + " jump_point:" + jumpScore);
			}

			int CP4_FP = 0;
			int CP4_TP2 = 0;
			int CP4_GP = 0;
			if (ChallengeFlag) {
				// The challenge total adds the floored run distance instead of a time score, with
				// CP4_FP left at 0.
				CP4_TP2 = (CP4_FP + CP4_TP + CP4_LF * LifeRate + jumpScore + CP4_DDRR);	// total
			} else {
				// The story final point uses minutes times 60 plus seconds from the split
				// playTimer, so 1:35 gives 50000 - 95 * 100 = 40500, floored at 0 like the
				// on-screen time score.
				CP4_FP = BasePoint - ((ts [0] * 60 + ts [1]) * TimeRate);		// final point
				if (CP4_FP < 0) CP4_FP = 0;		// as on screen
				// The story total is final point + coin points + life * 100 + jump score: 40500 +
				// 550 + 200 + 33 = 41283.
				CP4_TP2 = (CP4_FP + CP4_TP + CP4_LF * LifeRate + jumpScore);	// total
				// Coins earned are the total over GetCoinRate, floored: 41283 gives 41; challenge
				// runs send 0.
				CP4_GP = (int)System.Math.Floor ((float)CP4_TP2 / (float)GetCoinRate);
			}

			string SendTime = serverTime;
			string SendKey = string.Empty;
			// Each encrypted field takes one queued string before it and one after it; there are
			// 31 such fields, so 62 entries are dequeued, and Queue.Dequeue throws if fewer are
			// available.
			Queue<string> sq = serv.strRand (5, 100);
			// post
			Dictionary<string, string> param = new Dictionary<string, string>();


			// Only uid is sent as plain text; every other field is built the same way around
			// serv.EncryptRJ128 with the server time and SendKey.
			param.Add("uid", UserData.Id);
			param.Add("stg_type", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + UserData.StgType)+sq.Dequeue());
			// Time fields are sent as three two-digit parts joined by colons, taken from
			// getDivideTime.
			param.Add("pt1d", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + string.Format ("{0:00}", tsCp1 [0]) + ":" + string.Format ("{0:00}", tsCp1 [1]) + ":" + string.Format ("{0:00}", tsCp1 [2]))+sq.Dequeue());
			param.Add("pt2d", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + string.Format ("{0:00}", tsCp2 [0]) + ":" + string.Format ("{0:00}", tsCp2 [1]) + ":" + string.Format ("{0:00}", tsCp2 [2]))+sq.Dequeue());
			param.Add("pt3d", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + string.Format ("{0:00}", tsCp3 [0]) + ":" + string.Format ("{0:00}", tsCp3 [1]) + ":" + string.Format ("{0:00}", tsCp3 [2]))+sq.Dequeue());
			param.Add("pt4d", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + string.Format ("{0:00}", tsCp4 [0]) + ":" + string.Format ("{0:00}", tsCp4 [1]) + ":" + string.Format ("{0:00}", tsCp4 [2]))+sq.Dequeue());
			param.Add("ctt", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + string.Format ("{0:00}", ts [0]) + ":" + string.Format ("{0:00}", ts [1]) + ":" + string.Format ("{0:00}", ts [2]))+sq.Dequeue());
			param.Add("pt1gc", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + checkPointAry [0].CoinG)+sq.Dequeue());
			param.Add("pt1sc", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + checkPointAry [0].CoinS)+sq.Dequeue());
			param.Add("pt1bc", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + checkPointAry [0].CoinC)+sq.Dequeue());
			param.Add("pt1cpt", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + CP1_P)+sq.Dequeue());
			param.Add("pt2gc", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + (checkPointAry [1].CoinG - checkPointAry [0].CoinG))+sq.Dequeue());
			param.Add("pt2sc", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + (checkPointAry [1].CoinS - checkPointAry [0].CoinS))+sq.Dequeue());
			param.Add("pt2bc", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + (checkPointAry [1].CoinC - checkPointAry [0].CoinC))+sq.Dequeue());
			param.Add("pt2cpt", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + CP2_P)+sq.Dequeue());
			param.Add("pt3gc", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + (checkPointAry [2].CoinG - checkPointAry [1].CoinG))+sq.Dequeue());
			param.Add("pt3sc", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + (checkPointAry [2].CoinS - checkPointAry [1].CoinS))+sq.Dequeue());
			param.Add("pt3bc", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + (checkPointAry [2].CoinC - checkPointAry [1].CoinC))+sq.Dequeue());
			param.Add("pt3cpt", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + CP3_P)+sq.Dequeue());
			param.Add("pt4gc", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + (checkPointAry [3].CoinG - checkPointAry [2].CoinG))+sq.Dequeue());
			param.Add("pt4sc", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + (checkPointAry [3].CoinS - checkPointAry [2].CoinS))+sq.Dequeue());
			param.Add("pt4bc", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + (checkPointAry [3].CoinC - checkPointAry [2].CoinC))+sq.Dequeue());
			param.Add("pt4cpt", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + CP4_P)+sq.Dequeue());
			param.Add("ctp", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + CP4_TP)+sq.Dequeue());
			param.Add("rhp", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + CP4_LF)+sq.Dequeue());
			// fp is the story time score and stays 0 for challenge runs.
			param.Add("fp", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + CP4_FP)+sq.Dequeue());
			param.Add("tp", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + CP4_TP2)+sq.Dequeue());
			param.Add("jd", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + cal4_jd.Trim())+sq.Dequeue());
			param.Add("jp", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + jumpScore)+sq.Dequeue());
			param.Add("gpt", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + CP4_GP)+sq.Dequeue());
			// mg and mgp keep their initial values in story mode.
			param.Add("mg", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + CP4_DDR.Trim())+sq.Dequeue());
			param.Add("mgp", sq.Dequeue()+serv.EncryptRJ128(SendTime, SendKey, "" + CP4_DDRR)+sq.Dequeue());

			serv.setUp(30.0f);
			coroutine = serv.setResult (param);
			StartCoroutine (coroutine);
			// CLEAR phase 2 reads the reply of this setResult request.
			httpConnectPhase = 2;
		}
	}

	// clear effect control
	private void clearEffect()
	{
		// clearEffect runs one step per frame from CLEAR_EFFECT. Most steps wait resultWaitFrame
		// frames, do their work, reload the wait and name the next step; the skip flag zeroes each
		// wait, jumps count-ups to their final value and snaps stamps to scale 1, but pop and
		// slide animations still take several frames.
		switch (clearEffectState) {
		case ClearEffectState.INITIALIZE:		// initialize
			if (gsc.state == GameSystemController.State.CLEAR_EFFECT) {		// effect state
				bg_dialog.gameObject.SetActive (true);						// bg
				result_meta_header.gameObject.SetActive (true);				// show header

				// The header grows with PopCalc on each frame; the skip flag does not shorten this
				// step or the dummy pop that follows.
				if (result_meta_header.rectTransform.localScale.x < 1.0f) {
					PopCalc (ref result_meta_header, 1);					// effect header
				} else {
					// next
					clearEffectState = ClearEffectState.DISP_LABEL_HEADER;
				}
			}
			break;

		case ClearEffectState.DISP_LABEL_HEADER:		// disp clear header
			if (ChallengeFlag) {
				result_title_text.text = "チャレンジコース クリア！";
			} else {
				// Story runs show the stage code in the title; challenge runs use a fixed title.
				result_title_text.text = "コース"+UserData.StgType+" クリア！";
			}
			result_header_container.SetActive(true);

			// result_dialog_dummy pops first, and only when it reaches scale 1 is it hidden and
			// result_dialog shown in its place.
			if (result_dialog_dummy.rectTransform.localScale.x < 1.0f) {
				PopCalc (ref result_dialog_dummy, 1);						// effect dialog dummy
			} else {
				// next
				result_dialog.gameObject.SetActive (true);					// show actual dialog
				result_dialog_dummy.gameObject.SetActive (false);			// hidden dummy dialog
				// The first score row depends on the mode: run distance for challenge runs, clear
				// time for story runs.
				if (ChallengeFlag) {
					clearEffectState = ClearEffectState.DISP_LABEL_RUN_DISTANCE;
				} else {
					clearEffectState = ClearEffectState.DISP_LABEL_TIME;
				}
			}
			break;

		// time label
		case ClearEffectState.DISP_LABEL_TIME:
			// Each label step follows this pattern: count down, then show the label, reload the
			// wait and advance.
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_clear_time_label.gameObject.SetActive (true);		// clear time
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_TIME;
			}
			break;

		// time
		case ClearEffectState.DISP_TIME:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				int[] ts = serv.getDivideTime (gsc.playTimer);
				result_minute_text.text = string.Format ("{0:00}", ts [0]);			// result minute
				result_second_text.text = string.Format ("{0:00}", ts [1]);			// result second
				result_mirisecond_text.text = string.Format ("{0:00}", ts [2]);		// result mirisecond
				result_clear_time_container.SetActive (true);						// clear time

				// The time score uses the floor of playTimer: 95.8 gives 50000 - 95 * 100 = 40500,
				// and 500 or more gives 0. This assigns UserData.Score rather than adding to it,
				// so it is the first part of the story total.
				UserData.Score = BasePoint - (int)((System.Math.Floor (gsc.playTimer)) * TimeRate);		// time score
				if (UserData.Score < 0) {
					UserData.Score = 0;
				}
				// Each count-up starts from calcCount 1 and a displayed 0.
				calcCount = 1;													// calc count
				result_clear_time_score_text.text = "" + 0;							// disp score
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_TIME_SCORE;
			}
			break;


		// The target of this count-up is UserData.Score itself, which at this point holds only the
		// time score.
		case ClearEffectState.DISP_TIME_SCORE:		// time score
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_clear_time_score_container.SetActive (true);					// score

				// The displayed text is the counter's only storage: each frame parses it, adds a
				// step and writes it back, so it must hold a plain integer.
				int sNum = int.Parse (result_clear_time_score_text.text);					// 0

				// Step size is Ceiling(calcCount / 5) squared. Counting to 30 shows 1, 2, 3, 4, 5,
				// then 9, 13, 17, 21, 25, then a step of 9 trimmed to 5 to land on 30.
				int spNum = (int)(System.Math.Pow ((System.Math.Ceiling ((float)calcCount / 5.0f)), 2));

				// Trimming the step keeps the display from passing the target.
				if (UserData.Score < (sNum + spNum)) {
					spNum = UserData.Score - sNum;
				}

				int dispNum;
				// With the skip flag the display jumps straight to the target and the step ends in
				// this frame.
				if ( effectSkipFlg ) {
					dispNum = UserData.Score;
				} else {
					dispNum = sNum + spNum;
				}
				result_clear_time_score_text.text = "" + dispNum;		// display score

				// The count-up ends when the display reaches the target; the counter is reset and
				// the next step waits resultDispWaitFrame frames.
				if (dispNum < UserData.Score) {
					calcCount++;
				} else {
					calcCount = 1;
					resultWaitFrame = resultDispWaitFrame;
					clearEffectState = ClearEffectState.DISP_TIME_NEW;
				}
			}
			break;

		case ClearEffectState.DISP_TIME_NEW:
			if (UserData.NewTimeFlg) {
				result_clear_time_new_label.SetActive (true);
			}
			// Story runs skip the run-distance rows and go on to the jump distance.
			clearEffectState = ClearEffectState.DISP_LABEL_DISTANCE;
			break;

		// run_distance label
		case ClearEffectState.DISP_LABEL_RUN_DISTANCE:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_run_distance_label.gameObject.SetActive (true);		// run_distance
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_RUN_DISTANCE;
			}
			break;

		// run_distance
		case ClearEffectState.DISP_RUN_DISTANCE:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				string wdMax = string.Empty;
				// The run-distance row shows the capped text 999999.99 or the two-decimal value,
				// and adds its floor to the total, so 123.45 adds 123.
				float divRunning = getRunningDistDivRate (gsc.PlayerMovDist);
				if (divRunning >= LimitRunMax && LimitParameterMax) {
					result_run_distance_text.text = "999999.99";
					// The score part is added once here and counted up separately in the next
					// step.
					UserData.Score += 999999;									// run_distance score
				} else {
					result_run_distance_text.text = "" + divRunning.ToString (".00");
					UserData.Score += (int)System.Math.Floor(divRunning);						// run_distance score
				}
				result_run_distance_container.SetActive (true);				// run_distance
				calcCount = 1;													// calc count
				result_run_distance_score_text.text = "" + 0;							// disp score
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_RUN_DISTANCE_SCORE;
			}
			break;

		case ClearEffectState.DISP_RUN_DISTANCE_SCORE:		// run_distance score
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_run_distance_score_container.SetActive (true);					// score

				int sNum = int.Parse (result_run_distance_score_text.text);						// 0

				int spNum = (int)(System.Math.Pow ((System.Math.Ceiling ((float)calcCount / 5.0f)), 2));

				int score = 0;
				// The count-up target is recomputed from gsc.PlayerMovDist on every frame rather
				// than stored.
				float divRunning = getRunningDistDivRate (gsc.PlayerMovDist);
				if (divRunning >= LimitRunMax && LimitParameterMax) {
					score = 999999;
				} else {
					score = (int)(System.Math.Floor (divRunning));
				}
				if (score < (sNum + spNum)) {
					spNum = score - sNum;
				}

				int dispNum;
				if ( effectSkipFlg ) {
					dispNum = score;
				} else {
					dispNum = sNum + spNum;
				}
				result_run_distance_score_text.text = "" + dispNum;		// display score

				if (dispNum < score) {
					calcCount++;
				} else {
					calcCount = 1;
					resultWaitFrame = resultDispWaitFrame;
					clearEffectState = ClearEffectState.DISP_RUN_DISTANCE_NEW;
				}
			}
			break;

		case ClearEffectState.DISP_RUN_DISTANCE_NEW:
			if (UserData.NewRunDistanceFlg) {
				result_run_distance_new_label.SetActive (true);
			}
			clearEffectState = ClearEffectState.DISP_LABEL_DISTANCE;
			break;


		// distance label
		case ClearEffectState.DISP_LABEL_DISTANCE:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_distance_label.gameObject.SetActive (true);		// distance
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_DISTANCE;
			}
			break;

		// distance
		case ClearEffectState.DISP_DISTANCE:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				// Jump distance is capped at LimitJumpMax before it is shown and scored; 3.33 is
				// shown as 003.33 and adds 33.
				float div = getFlyingDistDivRate (gsc.FlyingDist);
				if (div >= LimitJumpMax && LimitParameterMax) {
					div = LimitJumpMax;
				}
				result_distance_text.text = "" + div.ToString ("000.00");		// distance
				result_distance_container.SetActive (true);					// distance
				UserData.Score += (int)System.Math.Floor (div * JumpRate);	// jump score
				calcCount = 1;													// calc count
				result_distance_score_text.text = "" + 0;							// disp score
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_DISTANCE_SCORE;
			}
			break;

		case ClearEffectState.DISP_DISTANCE_SCORE:		// distance score
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_distance_score_container.SetActive (true);					// score

				int sNum = int.Parse (result_distance_score_text.text);						// 0

				int spNum = (int)(System.Math.Pow ((System.Math.Ceiling ((float)calcCount / 5.0f)), 2));
				float div = getFlyingDistDivRate (gsc.FlyingDist);
				if (div >= LimitJumpMax && LimitParameterMax) {
					div = LimitJumpMax;
				}
				float calcDiv = div * JumpRate;
				int score = (int)System.Math.Floor (calcDiv);	// jump score
				if (score < (sNum + spNum)) {
					spNum = score - sNum;
				}
				int dispNum;
				if ( effectSkipFlg ) {
					dispNum = score;
				} else {
					dispNum = sNum + spNum;
				}
				result_distance_score_text.text = "" + dispNum;		// display score

				if (dispNum < score) {
					calcCount++;
				} else {
					calcCount = 1;
					resultWaitFrame = resultDispWaitFrame;
					clearEffectState = ClearEffectState.DISP_DISTANCE_NEW;
				}
			}
			break;

		case ClearEffectState.DISP_DISTANCE_NEW:
			if (UserData.NewDistanceFlg) {
				result_distance_new_label.SetActive (true);
			}
			clearEffectState = ClearEffectState.DISP_LABEL_COIN_GOLD;
			break;

		// coin gold label
		case ClearEffectState.DISP_LABEL_COIN_GOLD:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_coin_gold_label.gameObject.SetActive (true);						// coin gold
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_COIN_GOLD;
			}
			break;

		// coin gold
		case ClearEffectState.DISP_COIN_GOLD:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				if (gsc.CoinG >= LimitCoinMax && LimitParameterMax) {
					result_coin_gold_text.text = "9999";  								// result coin gold
					// Each coin kind adds count × rate to the total once, with capped counts taken
					// as LimitCoinMax.
					UserData.Score += LimitCoinMax * CoinGRate;									// snap coin score
				} else {
					result_coin_gold_text.text = "" + gsc.CoinG;  								// result coin gold
					UserData.Score += gsc.CoinG * CoinGRate;									// snap coin score
				}
				result_coin_gold_container.SetActive (true);							// result coin gold
				calcCount = 1;													// calc count
				result_coin_gold_score_text.text = "" + 0;								// disp score
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_COIN_GOLD_SCORE;
			}
			break;

		// coin gold score
		case ClearEffectState.DISP_COIN_GOLD_SCORE:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_coin_gold_score_container.SetActive (true);						// score

				int sNum = int.Parse (result_coin_gold_score_text.text);						// 0

				int spNum = (int)(System.Math.Pow ((System.Math.Ceiling ((float)calcCount / 5.0f)), 2));

				int dispScore = 0;
				// The gold target repeats the capped count times CoinGRate from the previous step;
				// 12 gold counts up to 360.
				if (gsc.CoinG >= LimitCoinMax && LimitParameterMax) {
					dispScore = (LimitCoinMax * CoinGRate);
				} else {
					dispScore = gsc.CoinG * CoinGRate;
				}
				if (dispScore < (sNum + spNum)) {
					spNum = dispScore - sNum;
				}
				int dispNum;
				if ( effectSkipFlg ) {
					dispNum = dispScore;
				} else {
					dispNum = sNum + spNum;
				}
				result_coin_gold_score_text.text = "" + dispNum;						// display score

				if (dispNum < dispScore) {
					calcCount++;
				} else {
					calcCount = 1;
					resultWaitFrame = resultDispWaitFrame;
					clearEffectState = ClearEffectState.DISP_COIN_GOLD_NEW;
				}
			}
			break;

		// coin g new
		case ClearEffectState.DISP_COIN_GOLD_NEW:
			// The gold, silver and bronze NEW steps only advance to the next row.
			clearEffectState = ClearEffectState.DISP_LABEL_COIN_SILVER;
			break;

		// coin silver label
		case ClearEffectState.DISP_LABEL_COIN_SILVER:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_coin_silver_label.gameObject.SetActive (true);						// coin silver
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_COIN_SILVER;
			}
			break;

		// coin silver
		case ClearEffectState.DISP_COIN_SILVER:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				if (gsc.CoinS >= LimitCoinMax && LimitParameterMax) {
					result_coin_silver_text.text = "9999";  								// result coin silver
					UserData.Score += LimitCoinMax * CoinSRate;									// snap coin score
				} else {
					result_coin_silver_text.text = "" + gsc.CoinS;  								// result coin silver
					UserData.Score += gsc.CoinS * CoinSRate;									// snap coin score
				}
				result_coin_silver_container.SetActive (true);				// result coin silver
				calcCount = 1;													// calc count
				result_coin_silver_score_text.text = "" + 0;							// disp score
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_COIN_SILVER_SCORE;
			}
			break;

		// coin silver score
		case ClearEffectState.DISP_COIN_SILVER_SCORE:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_coin_silver_score_container.SetActive (true);					// score

				int sNum = int.Parse (result_coin_silver_score_text.text);						// 0

				int spNum = (int)(System.Math.Pow ((System.Math.Ceiling ((float)calcCount / 5.0f)), 2));

				int dispScore = 0;
				if ( gsc.CoinS >= LimitCoinMax && LimitParameterMax) {
					dispScore = (LimitCoinMax * CoinSRate);
				} else {
					dispScore = (gsc.CoinS * CoinSRate);
				}
				if (dispScore < (sNum + spNum)) {
					spNum = dispScore - sNum;
				}
				int dispNum;
				if ( effectSkipFlg ) {
					dispNum = dispScore;
				} else {
					dispNum = sNum + spNum;
				}
				result_coin_silver_score_text.text = "" + dispNum;						// display score

				if (dispNum < dispScore) {
					calcCount++;
				} else {
					calcCount = 1;
					resultWaitFrame = resultDispWaitFrame;
					clearEffectState = ClearEffectState.DISP_COIN_SILVER_NEW;
				}
			}
			break;

		case ClearEffectState.DISP_COIN_SILVER_NEW:
			clearEffectState = ClearEffectState.DISP_LABEL_COIN_BRONZE;
			break;

		// coin bronze label
		case ClearEffectState.DISP_LABEL_COIN_BRONZE:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_coin_bronze_label.gameObject.SetActive (true);						// coin bronze
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_COIN_BRONZE;
			}
			break;

		// coin bronze
		case ClearEffectState.DISP_COIN_BRONZE:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				if (gsc.CoinC >= LimitCoinMax && LimitParameterMax) {
					result_coin_bronze_text.text = "9999";  								// result coin bronze
					UserData.Score += LimitCoinMax * CoinCRate;									// snap coin score
				} else {
					result_coin_bronze_text.text = "" + gsc.CoinC;  								// result coin bronze
					UserData.Score += gsc.CoinC * CoinCRate;									// snap coin score
				}
				result_coin_bronze_container.SetActive (true);				// result coin bronze
				calcCount = 1;													// calc count
				result_coin_bronze_score_text.text = "" + 0;							// disp score
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_COIN_BRONZE_SCORE;
			}
			break;

		// coin bronze score
		case ClearEffectState.DISP_COIN_BRONZE_SCORE:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_coin_bronze_score_container.SetActive (true);					// score

				int sNum = int.Parse (result_coin_bronze_score_text.text);						// 0

				int spNum = (int)(System.Math.Pow ((System.Math.Ceiling ((float)calcCount / 5.0f)), 2));

				int dispScore = 0;
				if (gsc.CoinC >= LimitCoinMax && LimitParameterMax) {
					dispScore = LimitCoinMax * CoinCRate;
				} else {
					dispScore = gsc.CoinC * CoinCRate;
				}
				if (dispScore < (sNum + spNum)) {
					spNum = dispScore - sNum;
				}
				int dispNum;
				if ( effectSkipFlg ) {
					dispNum = dispScore;
				} else {
					dispNum = sNum + spNum;
				}
				result_coin_bronze_score_text.text = "" + dispNum;						// display score

				if (dispNum < dispScore) {
					calcCount++;
				} else {
					calcCount = 1;
					resultWaitFrame = resultDispWaitFrame;
					clearEffectState = ClearEffectState.DISP_COIN_BRONZE_NEW;
				}
			}
			break;

		// Challenge runs go from the bronze row to the middle border without the life rows.
		case ClearEffectState.DISP_COIN_BRONZE_NEW:
			if (ChallengeFlag) {
				clearEffectState = ClearEffectState.DISP_MIDDLE_BORDER;
			} else {
				clearEffectState = ClearEffectState.DISP_LABEL_LIFE;
			}
			break;

		// life label
		case ClearEffectState.DISP_LABEL_LIFE:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_life_label.gameObject.SetActive (true);			// life
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_LIFE;
			}
			break;

		// life
		case ClearEffectState.DISP_LIFE:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				// Life is shown out of 3 and each remaining life adds LifeRate points, so 2 lives
				// show 2/3 and add 200.
				result_life_text.text = "" + gsc.Life + "/3";							// life
				result_life_container.SetActive (true);							// life
				UserData.Score += gsc.Life * LifeRate;								// life score
				calcCount = 1;													// calc count
				result_life_score_text.text = "" + 0;									// disp score
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_LIFE_SCORE;
			}
			break;

		// life score
		case ClearEffectState.DISP_LIFE_SCORE:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_life_score_container.SetActive (true);							// score

				int sNum = int.Parse (result_life_score_text.text);						// 0

				int spNum = (int)(System.Math.Pow ((System.Math.Ceiling ((float)calcCount / 5.0f)), 2));

				int score = gsc.Life * LifeRate;
				if (score < (sNum + spNum)) {
					spNum = score - sNum;
				}
				int dispNum;
				if ( effectSkipFlg ) {
					dispNum = score;
				} else {
					dispNum = sNum + spNum;
				}
				result_life_score_text.text = "" + dispNum;								// display score

				if (dispNum < score) {
					calcCount++;
				} else {
					calcCount = 1;
					resultWaitFrame = resultDispWaitFrame;
					clearEffectState = ClearEffectState.DISP_LIFE_SCORE_NEW;
				}
			}
			break;

		// life new
		case ClearEffectState.DISP_LIFE_SCORE_NEW:
			clearEffectState = ClearEffectState.DISP_MIDDLE_BORDER;
			break;


		// middle border
		case ClearEffectState.DISP_MIDDLE_BORDER:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				// The middle border grows with PopCalc, one step per frame, before the total is
				// shown.
				result_dialog_middle_border.gameObject.SetActive (true);
				if (result_dialog_middle_border.rectTransform.localScale.x < 1.0f) {
					PopCalc (ref result_dialog_middle_border, 1);			// middle border
				} else {
					resultWaitFrame = resultDispWaitFrame;
					clearEffectState = ClearEffectState.DISP_LABEL_TOTAL_SCORE;
				}
			}
			break;

		// total label
		case ClearEffectState.DISP_LABEL_TOTAL_SCORE:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_total_score_label.gameObject.SetActive (true);						// total score
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_TOTAL_SCORE;
			}
			break;

		// total
		case ClearEffectState.DISP_TOTAL_SCORE:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				// The total shown is whatever UserData.Score has collected from the rows above.
				result_total_score_text.text = "" + UserData.Score;						// total
				result_total_score_container.SetActive(true);						// total score
				// Stamp effect: the text starts at scale 10 from Start and loses 9 /
				// resultStampWaitFrame per axis each frame; once x is 1 or less it is set to
				// exactly 1 and the step ends.
				if (result_total_score_text.rectTransform.localScale.x > 1.0f) {
					Vector3 vec;
					if ( effectSkipFlg ) {
						vec = new Vector3 (1.0f, 1.0f, 1.0f);
					} else {
						vec = new Vector3 (result_total_score_text.rectTransform.localScale.x - (9.0f / resultStampWaitFrame), result_total_score_text.rectTransform.localScale.y - (9.0f / resultStampWaitFrame), result_total_score_text.rectTransform.localScale.z - (9.0f / resultStampWaitFrame));
					}
					result_total_score_text.rectTransform.localScale = vec;				// scale down
				} else {
					result_total_score_text.rectTransform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);				// no scale down
					resultWaitFrame = resultDispWaitFrame;
					clearEffectState = ClearEffectState.DISP_TOTAL_SCORE_NEW;
				}
			}
			break;

		case ClearEffectState.DISP_TOTAL_SCORE_NEW:
			if (UserData.NewTotalFlg) {
				result_total_score_new_label.SetActive (true);
			}
			// Challenge runs skip the get-coin rows.
			if (ChallengeFlag) {
				clearEffectState = ClearEffectState.DISP_BOTTOM_BORDER;
			} else {
				clearEffectState = ClearEffectState.DISP_LABEL_GET_COIN;
			}
			break;

		// get coin label
		case ClearEffectState.DISP_LABEL_GET_COIN:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_get_coin_label.gameObject.SetActive (true);						// get coin
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_GET_COIN;
			}
			break;

		// got coin
		case ClearEffectState.DISP_GET_COIN:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				// Coins earned are UserData.Score / GetCoinRate floored, 41283 giving 41; the text
				// is rewritten on each frame while the stamp shrinks.
				result_get_coin_score_text.text = "" + (int)System.Math.Floor (UserData.Score / (float)GetCoinRate);						// get coin
				result_get_coin_container.SetActive(true);						// get coin
				if (result_get_coin_score_text.rectTransform.localScale.x > 1.0f) {
					Vector3 vec;
					if ( effectSkipFlg ) {
						vec = new Vector3 (1.0f, 1.0f, 1.0f);
					} else {
						vec = new Vector3(result_get_coin_score_text.rectTransform.localScale.x - (9.0f / resultStampWaitFrame), result_get_coin_score_text.rectTransform.localScale.y - (9.0f / resultStampWaitFrame), result_get_coin_score_text.rectTransform.localScale.z - (9.0f / resultStampWaitFrame));
					}
					result_get_coin_score_text.rectTransform.localScale = vec;				// scale down
				} else {
					result_get_coin_score_text.rectTransform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);				// no scale down
					resultWaitFrame = resultDispWaitFrame;
					clearEffectState = ClearEffectState.DISP_GET_COIN_NEW;
				}
			}
			break;

		case ClearEffectState.DISP_GET_COIN_NEW:
			clearEffectState = ClearEffectState.DISP_BOTTOM_BORDER;
			break;


		// bottom border
		case ClearEffectState.DISP_BOTTOM_BORDER:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				// The bottom border grows like the middle one before the ranking rows appear.
				result_dialog_bottom_border.gameObject.SetActive (true);
				if (result_dialog_bottom_border.rectTransform.localScale.x < 1.0f) {
					PopCalc (ref result_dialog_bottom_border, 1);			// bottom border
				} else {
					resultWaitFrame = resultDispWaitFrame;
					clearEffectState = ClearEffectState.DISP_LABEL_TOTAL_RANKING;
				}
			}
			break;

		// total rangking label
		case ClearEffectState.DISP_LABEL_TOTAL_RANKING:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_total_ranking_label.gameObject.SetActive (true);					// ranking
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_TOTAL_RANKING;
			}
			break;

		// ranking point
		case ClearEffectState.DISP_TOTAL_RANKING:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				// Ranks come from the result reply; a rank the reply did not fill shows as 0.
				result_total_ranking_text.text = "" + UserData.RankTotal;				// ranking
				result_total_ranking_container.SetActive(true);					// ranking
				if (result_total_ranking_text.rectTransform.localScale.x > 1.0f) {
					Vector3 vec;
					if ( effectSkipFlg ) {
						vec = new Vector3 (1.0f, 1.0f, 1.0f);
					} else {
						vec = new Vector3 (result_total_ranking_text.rectTransform.localScale.x - (9.0f / resultStampWaitFrame), result_total_ranking_text.rectTransform.localScale.y - (9.0f / resultStampWaitFrame), result_total_ranking_text.rectTransform.localScale.z - (9.0f / resultStampWaitFrame));
					}
					result_total_ranking_text.rectTransform.localScale = vec;				// scale down
				} else {
					result_total_ranking_text.rectTransform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);				// no scale down
					resultWaitFrame = resultDispWaitFrame;
					clearEffectState = ClearEffectState.DISP_TOTAL_RANKING_NEW;
				}
			}
			break;

		// Challenge runs show the run-distance rank next and story runs the time rank; both paths
		// end with the distance rank.
		case ClearEffectState.DISP_TOTAL_RANKING_NEW:
			if (ChallengeFlag) {
				clearEffectState = ClearEffectState.DISP_LABEL_RUN_DISTANCE_RANKING;
			} else {
				clearEffectState = ClearEffectState.DISP_LABEL_TIME_RANKING;
			}
			break;

		// time ranking label
		case ClearEffectState.DISP_LABEL_TIME_RANKING:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_time_ranking_label.gameObject.SetActive (true);						// time ranking
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_TIME_RANKING;
			}
			break;

		// time ranking point
		case ClearEffectState.DISP_TIME_RANKING:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_time_ranking_text.text = "" + UserData.RankTime;						// time ranking
				result_time_ranking_container.SetActive (true);					// time ranking
				if (result_time_ranking_text.rectTransform.localScale.x > 1.0f) {
					Vector3 vec;
					if ( effectSkipFlg ) {
						vec = new Vector3(1.0f, 1.0f, 1.0f);
					} else {
						vec = new Vector3(result_time_ranking_text.rectTransform.localScale.x - (9.0f / resultStampWaitFrame), result_time_ranking_text.rectTransform.localScale.y - (9.0f / resultStampWaitFrame), result_time_ranking_text.rectTransform.localScale.z - (9.0f / resultStampWaitFrame));
					}
					result_time_ranking_text.rectTransform.localScale = vec;				// scale down
				} else {
					result_time_ranking_text.rectTransform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);				// no scale down
					resultWaitFrame = resultDispWaitFrame;
					clearEffectState = ClearEffectState.DISP_TIME_RANKING_NEW;
				}
			}
			break;

		case ClearEffectState.DISP_TIME_RANKING_NEW:
			clearEffectState = ClearEffectState.DISP_LABEL_DISTANCE_RANKING;
			break;

		// run_distance ranking label
		case ClearEffectState.DISP_LABEL_RUN_DISTANCE_RANKING:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_run_distance_ranking_label.gameObject.SetActive (true);						// run_distance ranking
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_RUN_DISTANCE_RANKING;
			}
			break;

		// run_distance ranking point
		case ClearEffectState.DISP_RUN_DISTANCE_RANKING:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_run_distance_ranking_text.text = "" + UserData.RankRunDistance;						// run_distance ranking
				result_run_distance_ranking_container.SetActive (true);					// run_distance anking
				if (result_run_distance_ranking_text.rectTransform.localScale.x > 1.0f) {
					Vector3 vec;
					if ( effectSkipFlg ) {
						vec = new Vector3(1.0f, 1.0f, 1.0f);
					} else {
						vec = new Vector3(result_run_distance_ranking_text.rectTransform.localScale.x - (9.0f / resultStampWaitFrame), result_run_distance_ranking_text.rectTransform.localScale.y - (9.0f / resultStampWaitFrame), result_run_distance_ranking_text.rectTransform.localScale.z - (9.0f / resultStampWaitFrame));
					}
					result_run_distance_ranking_text.rectTransform.localScale = vec;				// scale down
				} else {
					result_run_distance_ranking_text.rectTransform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);				// no scale down
					resultWaitFrame = resultDispWaitFrame;
					clearEffectState = ClearEffectState.DISP_RUN_DISTANCE_RANKING_NEW;
				}
			}
			break;

		case ClearEffectState.DISP_RUN_DISTANCE_RANKING_NEW:
			clearEffectState = ClearEffectState.DISP_LABEL_DISTANCE_RANKING;
			break;

		// distance ranking label
		case ClearEffectState.DISP_LABEL_DISTANCE_RANKING:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_distance_ranking_label.gameObject.SetActive (true);						// distance ranking
				resultWaitFrame = resultDispWaitFrame;
				clearEffectState = ClearEffectState.DISP_DISTANCE_RANKING;
			}
			break;

		// ranking point
		case ClearEffectState.DISP_DISTANCE_RANKING:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_distance_ranking_text.text = "" + UserData.RankDistance;					// distance ranking
				result_distance_ranking_container.SetActive(true);					// distance ranking
				if (result_distance_ranking_text.rectTransform.localScale.x > 1.0f) {
					Vector3 vec;
					if ( effectSkipFlg ) {
						vec = new Vector3 (1.0f, 1.0f, 1.0f);
					} else {
						vec = new Vector3 (result_distance_ranking_text.rectTransform.localScale.x - (9.0f / resultStampWaitFrame), result_distance_ranking_text.rectTransform.localScale.y - (9.0f / resultStampWaitFrame), result_distance_ranking_text.rectTransform.localScale.z - (9.0f / resultStampWaitFrame));
					}
					result_distance_ranking_text.rectTransform.localScale = vec;				// scale down
				} else {
					result_distance_ranking_text.rectTransform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);				// no scale down
					resultWaitFrame = resultDispWaitFrame;
					clearEffectState = ClearEffectState.DISP_DISTANCE_RANKING_NEW;
				}
			}
			break;

		// Without the social buttons the dialog stays in place and the sequence goes straight to
		// END.
		case ClearEffectState.DISP_DISTANCE_RANKING_NEW:
			if (SocialButtonFlag) {
				clearEffectState = ClearEffectState.SLIDE_LEFT_DIALOG;
			} else {
				clearEffectState = ClearEffectState.END;
			}
			break;

		// slide left
		case ClearEffectState.SLIDE_LEFT_DIALOG:
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				// The dialog slides from x -75 to -150, 2 units per frame or 4 when skipping, and
				// is clamped so it stops exactly at -150: about 38 frames normally, 19 with skip.
				float dist = -150.0f;
				float num = result_dialog.rectTransform.anchoredPosition.x;
				if (num > dist) {
					if ( effectSkipFlg ) {
						num -= 4.0f;
					} else {
						num -= 2.0f;
					}
					if (num < dist) {
						num = dist;
					}
					result_dialog.rectTransform.anchoredPosition = new Vector2 (num, result_dialog.rectTransform.anchoredPosition.y); // slide pos
				} else {
					result_dialog.rectTransform.anchoredPosition = new Vector2 (dist, result_dialog.rectTransform.anchoredPosition.y); // slide max pos
					resultWaitFrame = resultDispWaitFrame;
					clearEffectState = ClearEffectState.END;
				}
			}
			break;

		// end
		case ClearEffectState.END:
			// END waits once more, then shows the images and the buttons and hands over to RESULT.
			if ( effectSkipFlg ) {
				resultWaitFrame = 0.0f;
			}
			if (resultWaitFrame > 0.0f) {
				resultWaitFrame--;
			} else {
				result_img_logo.gameObject.SetActive(true);						// disp logo
				result_img_miku.gameObject.SetActive(true);						// disp miku
				if ( SocialButtonFlag ){
					social_button_container.SetActive (true);					// disp social
				}
				result_footer_container.SetActive (true);					// disp button
				// From RESULT on, Update no longer calls clearEffect; the result buttons decide
				// the next state.
				gsc.state = GameSystemController.State.RESULT;										// result
			}
			break;
		}
	}
}
