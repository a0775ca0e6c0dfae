/*
 * Runs a physics-driven 2D player through a countdown, a play loop, upside-down restarts and a
 * goal phase, tracked by the gsw state machine that Update advances. Update moves the countdown
 * on, then in the loop adds play time, reads keys and buttons and publishes flying distance.
 * FixedUpdate reads velocity, raycasts down to terrain to measure airborne distance, times
 * reversals, applies jump impulses, tilt torque from the accelerometer or arrow keys, and braking.
 * A reversal held for three seconds calls PlayerReStart, which spends a life and fades out; once
 * the fade is opaque, Update flags a restart and the next FixedUpdate teleports the body to
 * ReStartPos. Speed, countdown text, dash, jump and reverse flags, lives, game state and flying
 * distance are shared through GameSystemController.
 */
using UnityEngine;
using UnityEngine.UI;                       //UI対応に必要

public class PlayerCtrlNew : MonoBehaviour {
	// ゲームステータス用定数======================
	private enum gameSW{
		Init,
		Count3,
		Count2,
		Count1,
		CountGo,
		Loop,
		GoalInit,			//ゴールした後(GoalSetから)
		GoalWait,
		Goal,
		ReSet,              //ゲーム状態をリセットする
		ReSetWait,
		Wait,               //ゲーム終わって終了画面へ
		GameOver,			//ライフがゼロになった
		End
	};

	//ゲーム進行用クラス
	private GameSystemController gsCtrl;

	/// <summary>
	/// WAIT moves to ONE on the first press; ONE moves to TWO after jumpKeyInputTimeMAX seconds;
	/// TWO moves to END on a second press. Landing returns it to WAIT through jumpFlgResetCheck.
	/// </summary>
	public enum jmpSW{
		WAIT,
		ONE,
		TWO,
		END,
		DUMMY
	};
	//リセットのタイミング用
	private bool restartFlg;
	private bool breakFlg;

	//ゴールした判定：リスタート処理無効用
	private bool GoalFlg;

	//リスタートした時のPlayerの場所
	private Vector2 ReStartPos;

	private Vector2 StartPos;

	private FadeCtrl fadeCtrl;


    //カウントダウンタイマー
    private float CountTime;
	/// <summary>
	/// Reset in GoalSet and GoalInit, then increased every frame in GoalWait.
	/// </summary>
	private float goalTime;

	private Animator		animwork;

	/// <summary>
	/// SpeedButton and JmpButton are one-frame presses cleared at the end of keyCheck, while
	/// SpeedButtonDown stays true for as long as dash is held.
	/// </summary>
	private bool SpeedButton = false;
	private bool SpeedButtonDown = false;
	private bool JmpButton = false;

	//2014 SEP 19
	private bool isDoubleTapStart = false;
	/// <summary>
	/// True only until the next keyCheck. While it is true, FixedUpdate brakes the body and
	/// keyCheck skips the dash impulse.
	/// </summary>
	private bool isDoubleTap = false;
	private float doubleTapTime = 0f;

    private bool jumpFlg = false;
    private float jumpKeyInputTime;					//ジャンプボタン押し時間
	/// <summary>
	/// Seconds in the ONE jump state before a second jump is accepted.
	/// </summary>
	public  float jumpKeyInputTimeMAX = 1f;			//ジャンプボタン押し時間最大

    public jmpSW            jumpSw; 

	/// <summary>
	/// Seconds the player may stay reversed before a restart is forced.
	/// </summary>
	private float REVTIME_MAX = 3.0f;


	/// <summary>
	/// Best distance already sent to gsCtrl; starting at -0.1 lets a first distance of 0 be
	/// published.
	/// </summary>
	private float flyingDistOld = 0;
    public float flyingDist = 0f;
    public bool flyingFlg = false;

	private Vector2 flyingStartPos;		//滑空開始位置
	private Vector2 flyingEndPos;		//滑空終了位置

	public GameObject coinPart;

	public UnityEngine.UI.Image  	smahoImg;

	//2014 SEP 24
	private gameSW		gsw; 
	/// <summary>
	/// Horizontal velocity forced on every countdown frame by RollingStart.
	/// </summary>
	private float FirstRunSpeed = 5f;

	/// <summary>
	/// Unit vector of the current z rotation, rebuilt each frame by PlayerVecCheck and used as the
	/// dash direction.
	/// </summary>
	private Vector3 vec;
	//リバースした時
	public bool PlayerRevFlg;
	/// <summary>
	/// True while the reversal timer revTime is running.
	/// </summary>
	public bool isRevFlg;
	public float revTime = 0f;

    public float anmSpeed = 0f;

	//2015 FEB 17 地形への接触判定
	public bool TcolFlg;
	/// <summary>
	/// Set on the entering contact and cleared by the first Stay callback, so it marks only the
	/// start of a terrain contact.
	/// </summary>
	public bool TcolFlgON;
	private int TerLayerNum;

	private void Awake(){
	}

	void Start () {
		Handheld.StopActivityIndicator();
		SoundManager.Instance.PlayBGM(0);
		// The scene must hold an object with this exact name and component, or every later gsCtrl
		// access fails.
		gsCtrl = GameObject.Find("GameSystemController").GetComponent<GameSystemController>();

		gsCtrl.playTimer = 0f;
		gsCtrl.StartCount = " ";

		animwork = this.gameObject.GetComponentInChildren<Animator>();

		fadeCtrl = GameObject.Find("CanvasGameUI/DialogContainer/Fade").GetComponent<FadeCtrl>();

		// The first restart point sits 1.5 right of and 1 above the spawn position.
		Vector3 retryPos = this.transform.position + new Vector3( 1.5f, 1f, 0f);
		ReStartPosSet( retryPos);

		this.TerrainCollInit();
	}
	// 地形との接触判定
	private void TerrainCollInit(){
		this.TcolFlg = false;
		this.TcolFlgON = false;
		// Also forms the terrain-only raycast mask in FixedUpdate through 1 << TerLayerNum.
		this.TerLayerNum = LayerMask.NameToLayer("Terrain2D");
	}
	private void OnCollisionEnter2D(Collision2D col2d){
		if(col2d.gameObject.layer == this.TerLayerNum){
			this.TcolFlg = true;
			this.TcolFlgON = true;
			// Landing on terrain ends the jump animation.
			animwork.SetBool("JUMP"  , false);		//地面に着地したらジャンプフラグを切る
		}
	}
	void OnCollisionStay2D(Collision2D col2d){
		if(col2d.gameObject.layer == this.TerLayerNum){
			this.TcolFlg = true;
			this.TcolFlgON = false;
		}
	}
	void OnCollisionExit2D(Collision2D col2d){
		if(col2d.gameObject.layer == this.TerLayerNum){
			this.TcolFlg = false;
			this.TcolFlgON = false;
		}
	}

	void Update () {
        //カウントダウン・走りだす判定
		switch(gsw){
		case gameSW.Init:
			gsCtrl.StartCount = "3";
            CountTime = 0;
            jumpSw = jmpSW.WAIT;
			gsw = gameSW.Count3;
			break;
		case gameSW.Count3:
			// RStartCheck returns true once a full second has passed, so each of 3, 2 and 1 shows
			// for about one second.
			if( RStartCheck(3)){
				gsw = gameSW.Count2;
				gsCtrl.StartCount = "2";
				CountTime = 0;
			}
			break;
		case gameSW.Count2:
			if( RStartCheck(2)){
				gsCtrl.StartCount = "1";
				CountTime = 0;
				gsw = gameSW.Count1;
			}
			break;
		case gameSW.Count1:
			if( RStartCheck(1)){
				gsCtrl.StartCount = "GO!";
				CountTime = 0;
                // The game state becomes PLAYING only when GO! appears.
                gsCtrl.state = GameSystemController.State.PLAYING;
                this.flyingInit();
				gsw = gameSW.Loop;
			}
			break;
		case gameSW.Loop:
			// CountTime was reset at GO!, so for the first second of the loop this keeps forcing
			// run speed and fading the GO! text; after that it returns true at once and does
			// nothing.
			RStartCheck(0);
			this.flyingDistChg();
            this.korokoroCheck();
			break;
		case gameSW.ReSet:
			// Waits for a fully opaque fade so the teleport is hidden.
			if(fadeCtrl.fadealpha >= 1f){
				ReStartProcess();
				fadeCtrl.fadeIn();
				gsw = gameSW.ReSetWait;
			}
			break;
		case gameSW.ReSetWait:
			// ReSetWait lasts exactly one frame before play resumes.
			gsw = gameSW.Loop;
			break;

		case gameSW.GoalInit:
			GoalSet();
			goalTime = 0f;
            // Only PLAYING becomes CLEAR, so a game over already set is kept.
            if (gsCtrl.state == GameSystemController.State.PLAYING)
            {
                gsCtrl.state = GameSystemController.State.CLEAR;
            }
			gsw = gameSW.GoalWait;
			break;
		case gameSW.GoalWait:
			goalTime += Time.deltaTime;
			break;
		case gameSW.GameOver:			//ゲームオーバー処理
            
			break;

		}

        //トップに補正入れたので、計算上おかしなことになる・・
        this.PlayerVecCheck();

		//playTimer表示用
		if(gsw == gameSW.Loop){
			// Play time and input are handled only in the loop, so input during the countdown,
			// restart fade or goal is ignored.
			this.TimerAllSet();		//タイマー更新用

			this.keyCheck();
		}
	}

	void FixedUpdate () {
		Rigidbody2D rb = this.transform.GetComponent<Rigidbody2D>();
		gsCtrl.Speed = rb.velocity.magnitude;
		// Casts straight down with no length limit against terrain only; on a miss the flying
		// measurement is left unchanged.
		RaycastHit2D tHit = Physics2D.Raycast(this.transform.position, Vector2.down, Mathf.Infinity, 1 << this.TerLayerNum);
		if(tHit.collider != null) this.TerrainDistSet(tHit.distance);

        Vector2 vdir = rb.velocity.normalized;

        // Reversal is judged from the direction of the velocity, not only from the body's
        // rotation.
        this.reverseCheck(vdir);

		//アニメの切り替え
		// Maps speed 10..70 to 0..1, e.g. speed 40 gives 0.5. Speed 0 gives about -0.17.
		float	animspd = (gsCtrl.Speed - 10)/ (70-10);
		if(animspd > 1f) animspd = 1f;
		if(animspd <= -1f) animspd = -1f;
		animwork.SetFloat("SPD" , animspd);

        // Teleport requested by ReStartProcess, done here and cleared.
        if (restartFlg)
        {
            PlayerNormalPos();
            restartFlg = false;
        }

        Vector2 vel = this.transform.GetComponent<Rigidbody2D>().velocity;

		//走ってる時に、離してる時。それは・・はやくorゆっくり・・
		if(isDoubleTap){
			// Moves velocity 2% toward zero per physics step, so a speed of 10 becomes 9.8.
			this.transform.GetComponent<Rigidbody2D>().velocity = 
				Vector2.Lerp(vel, Vector2.zero, 0.02f);
			this.transform.GetComponent<Rigidbody2D>().angularVelocity = 0f;
		}

		//ジャンプ
		if(jumpFlg){
			// jumpFlg is set in keyCheck during Update and consumed once here, so the 20-unit
			// upward impulse lands in the next physics step.
			this.transform.GetComponent<Rigidbody2D>().AddForce(Vector2.up * 20f,ForceMode2D.Impulse);
			jumpFlg = false;

			jumpKeyInputTime = jumpKeyInputTimeMAX;
			animwork.SetBool("JUMP"  , true);		//ジャンプフラグを立てる
		}

		//2015 FEB 24
		Vector3 	accele 	= Vector3.zero;
		float		power 	= 1.0f;
		Rigidbody2D rig = GetComponent<Rigidbody2D>();

		// Device tilt is negated. The arrow keys override it with ±1: left gives +1 and right
		// gives -1.
		accele.x = -Input.acceleration.x * power;
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            accele.x = 1f;
        }
        if (Input.GetKey(KeyCode.RightArrow))
        {
            accele.x = -1f;
        }

        // The phone icon turns by tilt times 90 degrees, so holding left shows 90.
        smahoImg.transform.localEulerAngles = new Vector3(0, 0, accele.x * 90f); 

		// A dead zone of 0.1 is subtracted and the result capped at 0.2. Tilt 0.5 gives 0.4, then
		// 0.2 of torque; tilt 0.15 gives 0.05.
		if (accele.x>0.1f){
			accele.x -= 0.1f;
			if(accele.x > 0.2f){
				accele.x = 0.2f;
			}
			rig.AddTorque(accele.x,ForceMode2D.Impulse);
		}
		else if (accele.x<-0.1f){
			accele.x += 0.1f;
			if(accele.x < -0.2f){
				accele.x = -0.2f;
			}
			rig.AddTorque(accele.x,ForceMode2D.Impulse);
		}


		// After the goal, velocity eases to zero 5% per step and spin stops.
		if(GoalFlg){
			this.transform.GetComponent<Rigidbody2D>().velocity = 
				Vector2.Lerp(vel, Vector2.zero, 0.05f);
			this.transform.GetComponent<Rigidbody2D>().angularVelocity = 0f;

		}
	} 

	/***********************/
	/*プレイヤーの初期地点へ戻す*/
	/***********************/
	private void PlayerNormalPos(){
		Vector3 tplpos = this.transform.position;
		// Only x and y come from ReStartPos; the current z is kept.
		Vector3 newpos = new Vector3(this.ReStartPos.x,this.ReStartPos.y,tplpos.z);
		this.transform.position = newpos;

		this.transform.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		this.transform.GetComponent<Rigidbody2D>().angularVelocity = 0f;

		// Resets rotation so z is 0 and the body faces with y at 180.
		this.transform.eulerAngles = new Vector3(0f,180f,0f);

		Debug.Log( "PlayerNormalPos");
	}

	/***********************/
	/*リバースの判定       */
	/*リバース時にDep進める*/
	/***********************/
	void reverseCheck(Vector2 nor){
		// Reversal is timed only in the loop, so it is ignored during the countdown, the restart
		// fade and the goal.
		if(gsw != gameSW.Loop){
			return;
		}
		if(isRevFlg){
			// Counts as reversed when RevOn flagged it or the body is moving left faster than 0.01
			// of its normalized velocity.
			if( PlayerRevFlg || nor.x < -0.01f ){
				//リバース中
				float resecVal	= REVTIME_MAX - this.revTime;
				// Shows the remaining time as seconds and hundredths, both floored; 1.257 left
				// gives "1.25".
				string resec = string.Format("{0:0}.{1:00}",Mathf.Floor(resecVal),Mathf.Floor((resecVal % 1) *100));

				gsCtrl.ReStartCount = resec;

				// Called from FixedUpdate, so this adds the fixed timestep.
				revTime += Time.deltaTime;
				if(revTime > REVTIME_MAX){
					if(!GoalFlg){
						gsCtrl.ReverseFlg = false;
						PlayerReStart();	//ここでゲーム状態を戻して
					}else{
						//ゴールしたよ
					}
					isRevFlg = false;
					gsCtrl.ReverseFlg = false;
				}
			}else{	
				//リバース後に復帰
				isRevFlg = false;
				gsCtrl.ReverseFlg = false;
			}
		}else{
			if(PlayerRevFlg || nor.x < -0.01f){	
				Debug.Log("count on");
				//リバース開始
				isRevFlg = true;
				revTime = 0;
				gsCtrl.ReverseFlg = true;
			}else{		//リバースしてないよー？・・タイマーなどをリセットしとこ・・
				isRevFlg = false;
				gsCtrl.ReverseFlg = false;
			}
		}
		// Leaves the shared reverse flag matching isRevFlg whichever branch ran.
		gsCtrl.ReverseFlg = isRevFlg;
	}
	/**********************/
	/* ゲームリスタート共通*/
	/**********************/
	void GameReStart(){
		Debug.Log("GameReStart ****");
		// Loads the TopMenu scene by name.
		Application.LoadLevel("TopMenu");
	}
	/*=================*/
	/* ReStartボタン用*/
	/*=================*/
	public void ButtonReStart(){
		// Public so a UI button can wire to it.
		this.GameReStart();
	}

	/*プレイヤーの向きから移動ベクトル求める*/
	void PlayerVecCheck(){
		Quaternion pq = this.gameObject.transform.rotation;
		Vector3 pe = pq.eulerAngles;
		float zv = pe.z;
		// Maps z to the range -180 to 180 before scaling.
		if (zv > 180) zv -= 360;
		float ret = - zv / 180;
		
		// ANGLE is -z/180·4, so z = 45 gives -1 and z = 270 (-90) gives 2.
		animwork.SetFloat("ANGLE" , ret * 4);

		float rot=this.transform.eulerAngles.z * Mathf.PI / 180;

		this.vec = new Vector2( Mathf.Cos(rot) , Mathf.Sin(rot) );
	}
    
	void keyCheck(){
		if(GoalFlg){
			return;
		}
	
		// The Z and X keys mirror SpeedUpButtonDown/Up and JumpButtonDown/Up for keyboard play.
		if (Input.GetKeyDown(KeyCode.Z)) {
		
			SpeedButtonDown = true;
			SpeedButton 	= true;
			
			gsCtrl.DashFlg  = true;

		}
		if (Input.GetKeyUp(KeyCode.Z)) {
			SpeedButtonDown = false;
			gsCtrl.DashFlg  = false;
		}

		if (Input.GetKeyDown(KeyCode.X)) {
			JmpButton      = true;

			gsCtrl.JumpFlg = true;

		}
		if (Input.GetKeyUp(KeyCode.X)) {
			gsCtrl.JumpFlg  = false;
		}

		if(!isDoubleTap){
			if(SpeedButtonDown){
				// While dash is held, adds an impulse of 0.2 along the facing vector each Update
				// frame.
				this.transform.GetComponent<Rigidbody2D>().AddForce(vec * 0.2f, ForceMode2D.Impulse);
			}
		}

	 		//ジャンプ
		switch(jumpSw){
		case jmpSW.WAIT:
		        // The first press fires a jump and starts the timer for the second.
		        if(JmpButton){
		        	jumpFlg = true;
		        	jumpKeyInputTime = jumpKeyInputTimeMAX;
		        	jumpSw = jmpSW.ONE;
		        }
            break;
		case jmpSW.ONE:
			jumpKeyInputTime -= Time.deltaTime;

			if(jumpKeyInputTime <= 0) {
		        jumpSw = jmpSW.TWO;
			}

            break;
		case jmpSW.TWO:
			// A second jump is allowed only after the ONE timer has run out, and only once before
			// landing.
			if(JmpButton){
		        	jumpFlg = true;
		        	jumpSw = jmpSW.END;
		    }
            break;
        case jmpSW.END:
            break;
        default:
            break;
		}

        isDoubleTap = false;

		// The first press opens a 0.3 s window, and a second press inside it sets isDoubleTap. If
		// the window closes first, the next press starts a new one.
		if(isDoubleTapStart){
			doubleTapTime += Time.deltaTime;
			if(doubleTapTime < 0.3f){
				if(SpeedButton){
					isDoubleTapStart = false;
					isDoubleTap = true;
					doubleTapTime = 0;
				}
			}else{
				isDoubleTapStart = false;
				doubleTapTime = 0;
			}
		}else{
			if(SpeedButton){
				isDoubleTapStart = true;
			}
		}
		// Clears the one-frame presses so each press is counted once.
		this.SpeedUpButtonReset();
		this.JumpButtonReset();
	}

	//プレイヤーリスタート
	public void PlayerReStart(){

		if(GoalFlg){
			return;
		}
		Debug.Log(" ReStart 000 *****");

		// Works only in the loop, which blocks repeat calls during the fade. With Life 1 or less,
		// this sets game over and Life 0 instead of spending a life.
		if(gsw == gameSW.Loop){
			if(gsCtrl.Life > 1){
				Debug.Log(" ReStart *****");
				gsCtrl.Life--;
				gsw = gameSW.ReSet;
				// Update's ReSet case waits for this fade to become opaque.
				fadeCtrl.fadeOut();
				
			}else{
				//ゲームオーバー
				Debug.Log("Game Over set *******");
				gsCtrl.Life = 0;
				gsCtrl.state = GameSystemController.State.GAMEOVER;
				
				gsw = gameSW.GameOver;
			}
		}else{
			Debug.Log(" NOOO ReStart 002 ****");
		}
	}
	//ゲーム状態をリスタート処理
	void ReStartProcess(){
		Debug.Log(" ReStart Process *****");
		// Consumed by the next FixedUpdate, which moves the body to ReStartPos.
		restartFlg = true;
		animwork.SetBool("TURN"  , false);
		animwork.SetBool("JUMP"  , false);
	}

	//リスタート用にPlayerの位置覚えておく・・
	public void ReStartPosSet(Vector3 repos){
		this.ReStartPos = repos;
	}

	/// <summary>
	/// Also called again from the GoalInit case in Update. It only sets values, so a second run
	/// changes nothing.
	/// </summary>
	public void GoalSet(){
		this.goalTime = 0f;
		this.GoalFlg = true;
		if(this.PlayerRevFlg){
			Debug.Log("HIKURIKAESU");
		}
		this.restartFlg = false;
		animwork.SetBool("JUMP"  , false);
		animwork.SetBool("TURN"  , false);
		animwork.SetBool("YOROKOBI"  , true);

		this.Res_TimeSet();
		
		gsw = gameSW.GoalInit;			//2015　FEB 28 GoalInitへ・・
	}
    //ゴール判定を世界に発信する
	public bool GetGoalFlg(){
		return this.GoalFlg;
	}

	//カウントダウンによる開始制御・・
	bool RStartCheck(int num){
		// Returns false while the one-second count runs and true once it is done. Text alpha is 1
		// - CountTime, so it fades from opaque to clear.
		if(this.CountTime < 1f){
			//動き出し用	
			RollingStart();
			CountTime += Time.deltaTime;

			gsCtrl.StartCountCol = new Color(1,1,1,1 - CountTime);

			if( CountTime >= 1f){
				//次の処理へ
				return true;
			}

		}else{
			return true;
		}
		return false;
	}
	//リスタートで動き出す処理
	void RollingStart(){
		Vector3 temp = this.transform.GetComponent<Rigidbody2D>().velocity;
		temp.x = this.FirstRunSpeed;
		this.transform.GetComponent<Rigidbody2D>().velocity = temp;
	}
	/***************/
	/*クリアタイム算出*/
	/***************/
	void Res_TimeSet(){
	}
	
	/*time表示*/
	void TimerAllSet(){
		gsCtrl.playTimer += Time.deltaTime;
	}

	//button用
	public void SpeedUpButtonReset(){
		if(this.SpeedButton){
			this.SpeedButton = false;
		}
	}
	public void SpeedUpButtonDown(){
		Debug.Log("SpeedUpButtonDown");
		SpeedButton 	= true;
		SpeedButtonDown = true;
		
		gsCtrl.DashFlg  = true;
	}
	public void SpeedUpButtonUp(){
		Debug.Log("SpeedUpButtonUp");
		SpeedButtonDown = false;
		
		gsCtrl.DashFlg  = false;
	}

	/**********************************/
	/*ジャンプ成功してたらキークリアする*/
	/**********************************/
	void jumpFlgResetCheck(){
		// Runs on landing from TerrainDistSet and re-arms the jump sequence.
		if(this.jumpSw != jmpSW.WAIT){
			//ジャンプ完了して地形に着いた
			this.jumpKeyInputTime = 0;
			this.jumpFlg = false;
			this.jumpSw = jmpSW.WAIT;

		}
	}

	public void JumpButtonReset(){
		this.JmpButton     = false;
	}
	public void JumpButtonDown(){
		Debug.Log("JumpButtonDown");
		JmpButton      = true;
		
		gsCtrl.JumpFlg = true;
	}
	public void JumpButtonUp(){
		Debug.Log("JumpButtonUp");
		gsCtrl.JumpFlg  = false;
	}

	/**************/
	/*地形までの   */
	/*距離の取得   */
	/*滑空距離に反映*/
	/**************/
	public void TerrainDistSet(float dis){
        // Uses a 0.5 height threshold: rising to 0.5 or more records the takeoff point, and
        // dropping below it records the landing and the straight-line distance. A flight longer
        // than 4 plays CONTACT unless the body is rolling with TURN.
        if (!this.flyingFlg)
        {
            if (dis >= 0.5)
            {
                this.flyingFlg = true;
                this.flyingStartPos = this.transform.position;
            }
            else
            {
                return;
            }
        }
        else
        {
            if (this.flyingFlg && dis < 0.5)
            {
                this.flyingFlg = false;
                this.flyingEndPos = this.transform.position;
                this.flyingDist = Vector2.Distance(this.flyingStartPos, this.flyingEndPos);

                this.jumpFlgResetCheck();

                if (this.flyingDist > 4.0f)
                {
                    if (!animwork.GetBool("TURN"))
                    {
                        animwork.SetBool("JUMP", false);
                        animwork.SetTrigger("CONTACT");
                    }
                    Debug.Log("flyingDist" + this.flyingDist);
                }
            }
        }
	}

	/**************/
	/*リバースON  */
	/*ジャンプはOFF*/
	/**************/
	public void RevOn(){
		// z strictly between 135 and 225 degrees counts as upside down.
		if(135 < this.gameObject.transform.eulerAngles.z && this.gameObject.transform.eulerAngles.z < 225){
			this.PlayerRevFlg = true;
			animwork.SetBool("JUMP"  , false);
			animwork.SetBool("TURN"  , true);
			Debug.Log(" player Rev ON!(RevOn)");
		}else{
			animwork.SetBool("TURN"  , false);
			this.PlayerRevFlg = false;
			Debug.Log(" player Rev OFF!(RevOn)");
		}
	}
	public void RevOff(){
		this.PlayerRevFlg = false;
		animwork.SetBool("TURN"  , false);
		Debug.Log(" player Rev OFF!(RevOff)");
	}

	public void HitAnimSet(){
		animwork.SetTrigger("HIT");

		float posX = this.transform.position.x;
		float posY = this.transform.position.y;
		// Spawns the coin effect 1 above the player at z -11.
		Instantiate(coinPart, new Vector3(posX, posY+1f, -11f), Quaternion.identity);
		gsCtrl.coinDrop();

		Debug.Log(" hit anime start ");
	}

	/***********************/
	/*滑空したかの判定と距離は*/
	/*ここから呼んでいます   */
	/***********************/
	void flyingInit(){
		// Starts below zero so the first flyingDistChg publishes 0.
		this.flyingDistOld = -0.1f;
		this.flyingDist = 0f;
		this.flyingFlg = false;
		this.flyingStartPos.Normalize();
		this.flyingEndPos.Normalize();
		this.flyingDistChg();
	
	}
	void flyingDistChg(){
		// Publishes only distances that beat the best so far.
		if(this.flyingDistOld < this.flyingDist){
			gsCtrl.FlyingDist= this.flyingDist;
			this.flyingDistOld = this.flyingDist;
			this.flyingFlg = false;
		}
	}

    //・・スピードによるアニメ速度の変更
    void korokoroCheck()
    {
        //コロコロ回ってないときは回さない
        if (!this.animwork.GetBool("TURN"))
        {
            this.animwork.speed = 1.5F;
            return;
        }

        // With TURN on, a speed of 30 gives 0.5 + 1 = 1.5 and a speed of 0 gives 0.5. With TURN
        // off, the speed stays fixed at 1.5.
        float spdRate = this.gsCtrl.Speed / 30;
        this.anmSpeed = animwork.speed = .5F + spdRate;
    }

}
