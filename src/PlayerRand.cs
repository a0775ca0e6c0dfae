/*
 * Drives a physics-based rolling player through a countdown, play, restart, goal and game-over
 * sequence. Update steps the gsw state machine and reads input, while FixedUpdate applies forces,
 * drag, tilt torque and the idle and reversal timers. Results go out through the shared
 * GameSystemController: speed, distance, best flight, restart countdown text, life and game state.
 * Update only raises flags such as jumpFlg, isDoubleTap and restartFlg, and FixedUpdate consumes
 * them on its next step. A restart fades out, waits until the fade is fully opaque, then
 * repositions the body in FixedUpdate before fading back in.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayerRand : MonoBehaviour
{
#region valiable

	private GameSystemController gsCtrl;

	/// <summary>reStart判定用</summary>
	private bool restartFlg;
	private bool breakFlg;


	private bool GoalFlg;		//Goalした時の処理用
	
	private Vector2 ReStartPos;      //リスタート時の開始位置
	private Vector2 StartPos; 

	private FadeCtrl fadeCtrl;      //FadeCtrl.cs参照
	/// <summary>
	/// Zeroed at each count step, so one second passes per number; it keeps running through the
	/// first second of Loop.
	/// </summary>
	private float CountTime;   //カウントダウン用（3・2・1・Goの文字出す時間）
	private float goalTime;

	private Animator animwork;			//アニメーター

	private bool SpeedButton;           //加速ボタン（判定）
    private bool SpeedButtonDown;       //加速ボタンを押続けてる判定（長押し判定）
	private bool JmpButton;         //ジャンプボタン（ジャンプ判定）

	/// <summary>
	/// Opens a 0.3 second window after a first dash press; a second press inside it sets
	/// isDoubleTap for one keyCheck pass.
	/// </summary>
	private bool isDoubleTapStart;
	private bool isDoubleTap;			//加速　速いタップ
	private float doubleTapTime;		//加速　速いタップ用の時間

    private bool jumpFlg;               //ジャンプ判定
    /// <summary>
    /// Counts down in jmpSW.ONE; the second jump unlocks when it reaches zero.
    /// </summary>
    private float jumpKeyInputTime;     //２回目のジャンプできるまでの時間
    public float jumpKeyInputTimeMAX = 1f;  //２回目のジャンプできるまでの時間MAX（狭くすると難しくなる）
    public enum jmpSW{
		
		WAIT =0,
		ONE,
		TWO,
		END,
		DUMMY,
	}
	
	/// <summary>
	/// Goes back to WAIT only on landing, through TerrainDistSet and jumpFlgResetCheck, so at most
	/// two jumps are allowed between landings.
	/// </summary>
	public jmpSW jumpSw;
	
	/// <summary>
	/// Best distance sent so far; it starts at -0.1 so that a first distance of zero is still sent.
	/// </summary>
	private float flyingDistOld;	//飛距離、1つ前の保存用
	public float flyingDist;        //飛距離
    public bool flyingFlg;          

	private Vector2 flyingStartPos; //飛距離計測用 開始位置
	private Vector2 flyingEndPos;   //飛距離計測用 終了位置
	
	public GameObject coinPart;     //ATM捕まえたときの演出用
	
	private Rigidbody2D r2d;
	
	public Text pltext;        //画面表示プレイヤーの速度
	public Text distext;       //画面表示 現在のプレイヤーの距離
	public Image smahoImg;      //スマホ回転用
	
	public float standingTime;
	public bool standingTimeFlg;
	public bool standingTimeWarnig;
	/// <summary>
	/// Ten seconds without holding dash or jump restarts the player; the warning and countdown
	/// begin three seconds earlier, at seven.
	/// </summary>
	private float standingTimeMax = 10f;
	
	/// <summary>
	/// Unit vector along the body's rotated x axis, rebuilt every Update by PlayerVecCheck and used
	/// as the dash direction.
	/// </summary>
	private Vector3 vec;

    //リバースに関するパラメーター
    public bool PlayerRevFlg;           //逆さに下かを判定
	public bool isRevFlg;
	public float revTime;   //How long the player is upside down. (the standand is 3 senconds)
	private float REVTIME_MAX = 3f;
	
	public float anmSpeed; 
	
	//地形判定用
	public bool TcolFlg;
	public bool TcolFlgON;
	/// <summary>
	/// Layer index of "Terrain2D", used both to filter collisions and as the raycast mask.
	/// </summary>
	private int TerLayerNum;

    private float FirstRunSpeed = 5f;


#region game Step
	enum gameSW{
        Init,
		Count3,
		Count2,
		Count1,
		CountGo,
		Loop,
		GoalInit,
		GoalWait,
		Goal,
		ReSet,
		ReSetWait,
		Wait,
		GameOver,
		Result,
		End,
	};
#endregion game Step
	
	/// <summary>
	/// Starts at Init, the enum's first value, so the countdown begins on the first Update.
	/// </summary>
	private gameSW gsw;
	
	
#endregion

#region function
	private void Awake()
    {

		
	}
	/// <summary>
	/// Finds the controller and the fade by scene name and path, so both objects must exist when
	/// the scene loads. The restart point is 1.5 right of and 1 above the spawn position.
	/// </summary>
	void Start ()
    {
		//アクティブインジケータオフ
		Handheld.StopActivityIndicator ();
		
		SoundManager.Instance.PlayBGM(SoundBGM.BGM.bgm_GamePlay);

		gsCtrl = GameObject.Find("GameSystemController").GetComponent<GameSystemController>();
		gsCtrl.playTimer = 0.0f;	
		gsCtrl.StartCount = " ";

		animwork = this.gameObject.GetComponentInChildren<Animator>();

		fadeCtrl = GameObject.Find("CanvasGameUI/DialogContainer/Fade").GetComponent<FadeCtrl>();

		Vector3 repos = this.transform.position + new Vector3(1.5f, 1f, 0.0f);	//リスタート位置
		ReStartPosSet(repos);

		TerrainCollInit();
		PlayerMovDistInit();
		
		r2d = this.transform.GetComponent<Rigidbody2D>();

		gsCtrl.Life = 1;
	}
	
	// Update is called once per frame
	void Update ()
    {
		switch(gsw){

		default:

			break;
			
		
		case gameSW.Init:
			gsCtrl.StartCount = "3";
			CountTime = 0f;
            jumpSw = jmpSW.WAIT;
			gsw = gameSW.Count3;
			break;
        

		case gameSW.Count3:
			if(RStartCheck(3)== true){
				gsw = gameSW.Count2;
				gsCtrl.StartCount = "2";
				CountTime = 0f;
			}
			break;
		
		
		case gameSW.Count2:
			if(RStartCheck(2) == true){
				gsCtrl.StartCount = "1";
				CountTime = 0f;
				gsw = gameSW.Count1;
			}
			break;
		
		
		case gameSW.Count1:
			if(RStartCheck(1) == true){
				gsCtrl.StartCount = "GO!";
				CountTime = 0f;
				gsCtrl.state = GameSystemController.State.PLAYING;
				
				// Distance tracking is reset only here, when play begins; so is the idle time, which
				// FixedUpdate counted through the countdown.
				flyingInit();
				standingTime = 0f;
				
				gsw = gameSW.Loop;
			}
			break;
		
		
		case gameSW.Loop:
			//加速処理
			RStartCheck(0);
			flyingDistChg();

            korokoroCheck();
			break;
		
		
		case gameSW.ReSet:
			// Waits until the fade started by PlayerReStart is fully opaque, so the jump back to
			// the restart point happens while the screen is hidden.
			if(fadeCtrl.fadealpha >= 1f){
				ReStartProcess();
				fadeCtrl.fadeIn();
				gsw = gameSW.ReSetWait;
			}
			break;
		
		case gameSW.ReSetWait:
			gsw = gameSW.Loop;
			break;
	

		case gameSW.GoalInit:
			// GoalSet sets gsw to GoalInit itself, so the assignment below must follow it for this
			// state to be left.
			GoalSet ();
			goalTime = 0f;
			if(gsCtrl.state == GameSystemController.State.PLAYING){
				gsCtrl.state = GameSystemController.State.CLEAR;
			}
			gsw = gameSW.GoalWait;
			break;

		case gameSW.GoalWait:
			goalTime += Time.deltaTime;
			if(goalTime > 10f){

			}
			break;


		//ゲームオーバー
		case gameSW.GameOver:
			// The body is frozen as kinematic one second later; Result then idles, so this is
			// scheduled only once.
			Invoke("StopMiku", 1f);
			gsw = gameSW.Result;
			break;

		case gameSW.Result:
			break;
		
		}
		
		// Runs in every state so the ANGLE value and the dash direction stay current.
		PlayerVecCheck();

		if(gsw == gameSW.Loop){
			TimerAllSet();
			
			keyCheck();

		}
		
	}

	void StopMiku(){
		r2d.isKinematic = true;
	}

	//放置？
	void standigCheck(){
		// Runs each physics step; holding dash or jump resets the idle timer. Otherwise time adds
		// up, and from seven seconds the remaining time is shown (8.5 s gives "1.50") until ten
		// seconds calls PlayerReStart.
		standingTimeFlg = false;
		if(gsCtrl.DashFlg == true || gsCtrl.JumpFlg == true){
            //ジャンプまたはダッシュが一定時間操作がなければ、タイマーを回して時間切れで逆さまにする
            standingTimeFlg = true;
		}
		
		if(standingTimeFlg == false){
			
			standingTime += Time.deltaTime;
			
			if(standingTime >= standingTimeMax - 3f){
				standingTimeWarnig = true;

				if(standingTime >= standingTimeMax){
					gsCtrl.ReverseFlg = false;
					PlayerReStart();
				}else{
					gsCtrl.ReverseFlg = true;
					string count = (standingTimeMax - standingTime).ToString("0.00");
					gsCtrl.ReStartCount = count;
				}
				
			}
		}else{
			standingTime = 0f;
			standingTimeWarnig = false;
		}
	}

	//表？と　物理演算？
	void FixedUpdate (){

		gsCtrl.Speed = r2d.velocity.magnitude;
		Vector2 nor = r2d.velocity.normalized;
		// Only the terrain layer is hit; a miss leaves the flight state unchanged.
		RaycastHit2D tHit = Physics2D.Raycast(this.transform.position, Vector2.down, Mathf.Infinity, 1 << TerLayerNum);
		if(tHit.collider != null) TerrainDistSet(tHit.distance);


		standigCheck();

		// While the idle warning is up, the rest of this step is skipped: reversal, animation
		// speed, pending repositioning, jump impulse, tilt torque and the speed text.
		if(standingTimeWarnig){
			return;
		}
		
		reverseCheck(nor);

		PlayerMovDistChange();

        // A speed of 10 gives 0, 40 gives 0.5, and 70 or more is clamped to 1; speed is a
        // magnitude, so the value never drops below about -0.17.
        float animspd = (gsCtrl.Speed - 10f) / 60f;

        if (animspd > 1f)
        {
            animspd = 1f;
        }

        if (animspd <= -1f)
        {
            animspd = -1f;
        }

        animwork.SetFloat("SPD",animspd);

        if (restartFlg == true)
        {
			PlayerNormalPos();
			restartFlg = false;
		}

		Vector2 oldVel = this.transform. GetComponent<Rigidbody2D>().velocity;

		// A double tap brakes: velocity moves 2% toward zero each step and spin stops.
		if(isDoubleTap == true)
        {
			this.transform.GetComponent<Rigidbody2D>().velocity = Vector2.Lerp(oldVel, Vector2.zero, 0.02f);
			this.transform.GetComponent<Rigidbody2D>().angularVelocity = 0;
		}

		// After a second without input, a lighter drag of 1% per step slows the player.
		if(standingTimeFlg == false && standingTime > 1f)
        {
			this.transform.GetComponent<Rigidbody2D>().velocity = Vector2.Lerp(oldVel, Vector2.zero, 0.01f);
		}
		
		//jump
		if(jumpFlg == true)
        {
			this.transform.GetComponent<Rigidbody2D>().AddForce(Vector2.up * 20f, ForceMode2D.Impulse );
			jumpFlg = false;
			jumpKeyInputTime = jumpKeyInputTimeMAX;
			animwork.SetBool("JUMP", true);
		}


        //スマフォ回転用
        Vector3 move = Vector3.zero;
        float sp = 1f;
        Rigidbody2D body = GetComponent<Rigidbody2D>();



        // Phone tilt gives the input; the arrow keys replace it with full values, the left arrow
        // giving positive torque.
        move.x = -Input.acceleration.x * sp;

        if (Input.GetKey(KeyCode.LeftArrow))
        {
            move.x = 1f;

        }
        if (Input.GetKey(KeyCode.RightArrow))
        {
            move.x = -1f;

        }

        smahoImg.transform.localEulerAngles = new Vector3(0, 0, move.x * 90f);

		// Dead zone of 0.1, with the rest capped at 0.2: a tilt of 0.25 gives a torque impulse of
		// 0.15, and a tilt of 1 gives 0.2.
		if(move.x > 0.1f)
        {
            move.x -= 0.1f;

            if (move.x > 0.2f)
            {
				move.x = 0.2f;
			}

            body.AddTorque(move.x, ForceMode2D.Impulse);
		}
		else if(move.x < -0.1f)
        {
            move.x += 0.1f;

            if(move.x < -0.2f)
            {
				move.x = -0.2f;
			}
			body.AddTorque(move.x, ForceMode2D.Impulse);
		}
		
		if(GoalFlg == true){

			this.transform. GetComponent<Rigidbody2D>().velocity = Vector2.Lerp(oldVel, Vector2.zero, 0.05f);
			this.transform. GetComponent<Rigidbody2D>().angularVelocity = 0f;
		}
		
		// Shows the raw velocity magnitude with no conversion, so 12.5 becomes "012.50km/h".
		pltext.text = gsCtrl.Speed.ToString("000.00") + "km/h";
	}
	
	/// <summary>プレイヤーを通常の状態に戻す</summary>
	private void PlayerNormalPos()
    {
		// Keeps the current z, so only x and y of ReStartPos are used.
		Vector3 tmppos = this .transform.position;
		Vector3 tmpPos = new Vector3(ReStartPos.x, ReStartPos.y, tmppos.z);
		this.transform.position = tmpPos;
		this.transform.GetComponent<Rigidbody2D>(). velocity = Vector2.zero;	//リジットのベクトル
		this.transform.GetComponent<Rigidbody2D>().angularVelocity = 0f;		//リジッドの回転
		this.transform.eulerAngles = new Vector3(0f, 180f, 0f);					//オブジェクトを回転させる
		
		Debug.Log("PlayerNormalPos");
	}

    private void reverseCheck(Vector2 nor)
    {
        // A step counts as reversed when RevOn has flagged the body upside down or it moves left
        // (normalized x below -0.01). The first such step only starts the count. Later steps show
        // the remaining time and add to it, and past three seconds the player restarts unless the
        // goal is reached. Any step outside that condition cancels the count.
        if (gsw != gameSW.Loop)
        {
            return;
        }

        if (isRevFlg == true)
        {
            if (PlayerRevFlg == true|| nor.x < -0.01f)
            {
                float countDown = REVTIME_MAX - revTime;
                // Shows the time left before this step is added, so 2.345 seconds left gives
                // "2.34".
                string count = string.Format("{0:0}.{1:00}", Mathf.Floor(countDown), Mathf.Floor((countDown % 1) * 100));
                gsCtrl.ReStartCount = count;

                //プレイヤーの裏返ってる時間を足していく
                revTime += Time.deltaTime;

                //How long the player is upside down. (the standand is 3 senconds)
                if (revTime > REVTIME_MAX)
                {
					if(GoalFlg == false){
						gsCtrl.ReverseFlg = false;
						PlayerReStart();
					}else{

					}
					isRevFlg = false;
                    gsCtrl.ReverseFlg = false;
                }
            }
            else
            {
                isRevFlg = false;
                gsCtrl.ReverseFlg = false;
            }
        }
        //else逆さカウントじゃないとき
        else
        {
            if (PlayerRevFlg == true|| nor.x < -0.01f)
            {
                Debug.Log("count on");
                isRevFlg = true;
                revTime = 0f;
                gsCtrl.ReverseFlg = true;

            }
            else
            {
                isRevFlg = false;
                gsCtrl.ReverseFlg = false;
            }
        }

        // Makes the controller flag follow isRevFlg, whatever the branches above set.
        gsCtrl.ReverseFlg = isRevFlg;
    }

	void GameReStart(){
		Debug.Log("GameReStart ****");
		// Leaves for the "TopMenu" scene instead of restarting in place.
		Application.LoadLevel("TopMenu");
	}
	
	//リスタート
	public void ButtonReStart(){

			GameReStart();
		

	}



	void PlayerVecCheck(){
		
		// The z angle is folded into -180..180 and scaled so ANGLE spans -4..4: 90 degrees gives
		// -2, and 270 degrees (-90) gives 2.
		Quaternion q = this.gameObject.transform.rotation;
		Vector3 rot = q.eulerAngles;
		
		float angle = rot.z;
		if(angle > 180f){
			angle -= 360f;
		}
		
		float angleR = -(angle / 180f);
		animwork.SetFloat("ANGLE", angleR * 4);
		
        //rotationを使用（度→ラジアンに変換）
        float rad = this.transform.eulerAngles.z * Mathf.Deg2Rad;
        this.vec = new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), 0.0f);
	}
	
	private void keyCheck (){
		
		if(GoalFlg == true){
			return;
		}		//'Z' 地面を移動しているときの移動用		SpeedButtonDown
		// The Z and X keys do the same as the on-screen button handlers below.
		if(Input.GetKeyDown(KeyCode.Z)){
			SpeedButtonDown = true;
			//速度計測用
			SpeedButton = true;
			gsCtrl.DashFlg = true;
		}
		
		if(Input.GetKeyUp(KeyCode.Z)){
			SpeedButtonDown = false;
			gsCtrl.DashFlg = false;
		}
		
		
		//'X' 空気中を移動しているときの移動用		JmpButton
		if(Input.GetKeyDown(KeyCode.X)){
			JmpButton = true;
			gsCtrl.JumpFlg = true;
		}	
		
		if(Input.GetKeyUp(KeyCode.X)){
			gsCtrl.JumpFlg = false;
		}

		//speedup
        if (!isDoubleTap && (SpeedButtonDown) ){
			this.transform.GetComponent<Rigidbody2D>().AddForce(vec * 0.2f ,ForceMode2D.Impulse );
		}
		

		//Jump
		switch(jumpSw){

		case jmpSW.WAIT:
			if(JmpButton){
				jumpFlg = true;
				jumpKeyInputTime = jumpKeyInputTimeMAX;
				jumpSw = jmpSW.ONE;
			}		
			break;
		
		case jmpSW.ONE:
			//ジャンプボタンを1回しか押して無いときは上に飛ばない
			jumpKeyInputTime-= Time.deltaTime;	//何秒経過したか
			
			if(jumpKeyInputTime <= 0){
				jumpSw = jmpSW.TWO;
			}
			break;
		
		case jmpSW.TWO:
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
		
		//加速シーケンス
		isDoubleTap = false;
		if(isDoubleTapStart == true){
			doubleTapTime += Time.deltaTime;
			
			if(doubleTapTime < 0.3f){
				if(SpeedButton == true){
					//ダブルタップ
					isDoubleTapStart = false;
					isDoubleTap = true;
					doubleTapTime = 0f;
				}
			}else{
				//ダブルタップしない
				isDoubleTapStart = false;
				doubleTapTime = 0f;
			}
		}else{
			//ダブルタップスタート入力
			if(SpeedButton == true){
				isDoubleTapStart = true;
			}
		}	
		
		// Clearing the one-frame press flags makes each press count once.
		SpeedUpButtonReset();
		JumpButtonReset();
		
	}
	//逆さのオブジェクトに当たったとき
	public void PlayerReStart(){
		// Acts only during Loop and before the goal. With more than one life it spends one and
		// fades out for ReSet; otherwise it ends the game. With the Life of 1 from Start, the
		// first call ends the game unless Life has been raised.
		if(GoalFlg == true){
			return;
		}
		
		Debug.Log(" ReStart 000 *****");
		
		if(gsw == gameSW.Loop){
			//ライフ計算

			if(gsCtrl.Life > 1)
            {
				Debug.Log(" ReStart *****");
				gsCtrl.Life -- ;
				gsw = gameSW.ReSet;
				fadeCtrl.fadeOut();	

			}
            else
            {
				
				Debug.Log("Game Over set *******");
				gsCtrl.checkPointSet(3);
				gsCtrl.Life = 0;
				gsCtrl.state = GameSystemController.State.GAMEOVER;
				gsw = gameSW.GameOver;
			}
			
		}else 
        {
			Debug.Log(" NOOO ReStart 002 ****");
		}
	}
	
	
	private void ReStartProcess()
    {
		Debug.Log(" ReStart Process *****");
		restartFlg = true;		//リスタートを押したら飛ばされてる、アニメションストップ
		animwork.SetBool("TURN", false);
		animwork.SetBool("JUMP", false);
	}
	
	public void ReStartPosSet( Vector3 repos){
		// Only x and y are kept; the z of the argument is dropped.
		this.ReStartPos = repos;
	}
	
	
	//ゴールしたら
	public void GoalSet(){
		// GoalFlg stops input in keyCheck, restarts in PlayerReStart and the reversal restart;
		// clearing restartFlg drops any pending reposition.
		goalTime = 0f;
		GoalFlg = true;
		if(PlayerRevFlg == true)
        {
			Debug.Log("HIKURIKAESU");
		}
		this.restartFlg = false;
		animwork.SetBool("JUMP", false);
		animwork.SetBool("TURN", false);
		animwork.SetBool("YOROKOBI", true);
		Res_TimeSet();
		gsw = gameSW.GoalInit;
	}
	
	
	public bool GetGoalFlg(){
		return this.GoalFlg;
	}
	
	//リスタート？
	private bool RStartCheck(int num){
		
		// Adds frame time until one second has passed, forcing the start speed and fading the
		// count text meanwhile: after 0.25 s the alpha is 0.75.
		if(CountTime >= 1f){
			return true;
		}
		
		RollingStart();	//ここに飛ばしてる数値はいる
		
		CountTime += Time.deltaTime;
		
		gsCtrl.StartCountCol = new Color(1f, 1f,1f,1f- CountTime);
		
		if(CountTime >= 1f){
			return true;
		}
		
		return false;
	}
	
	//リトライしてスタートを押した時
	private void RollingStart(){
		
		// Only the horizontal speed is replaced; vertical motion is kept.
		Vector3 tmpVel = this.transform.GetComponent<Rigidbody2D>().velocity;
		tmpVel.x = FirstRunSpeed; 
		this.transform.GetComponent<Rigidbody2D>().velocity = tmpVel;
	}
	
	private void Res_TimeSet(){
	}
	
	// Game Controller 用 *******
	private void TimerAllSet(){
		gsCtrl.playTimer += Time.deltaTime;
		
	}
	
	//App Strorrageで使用
	public void SpeedUpButtonReset(){
		if(SpeedButton == true){
			SpeedButton = false;
		}
	}
	
	public void SpeedUpButtonDown(){

		Debug.Log("SpeedUpButtonDown");
		
		SpeedButton = true;
		SpeedButtonDown = true;
		gsCtrl.DashFlg = true;
	}
	
	public void SpeedUpButtonUp(){
		Debug.Log("SpeedUpButtonUp");
		SpeedButtonDown = false;
		gsCtrl.DashFlg = false;
	}
	
	
	private void jumpFlgResetCheck(){
		
		// Called on landing; it also drops a jump that FixedUpdate has not yet applied.
		if(jumpSw != jmpSW.WAIT){
			
			jumpKeyInputTime = 0;
			jumpFlg = false;
			jumpSw = jmpSW.WAIT;
		}
	}
	
	public void JumpButtonReset(){
		JmpButton = false;
	}
	
	// App Storage
	public void JumpButtonDown(){

		Debug.Log("JumpButtonDown");

		JmpButton = true;
		gsCtrl.JumpFlg = true;
	}
	
	public void JumpButtonUp(){
		Debug.Log("JumpButtonUp");
		gsCtrl.JumpFlg = false;
	}
	
	//当たり判定用　（地面の長さを取る）
	public void TerrainDistSet(float dis){	
        // A ground distance of 0.5 or more marks takeoff and records the start. Dropping below 0.5
        // marks landing: the straight-line distance is measured, jumping is rearmed, and flights
        // over 4 that are not upside down play the landing animation. Takeoff at (10, 2) and
        // landing at (16, 2) gives 6, so CONTACT fires.
        if (flyingFlg == false)
        {
            if (dis >= 0.5f)
            {
                flyingFlg = true;
                flyingStartPos = this.transform.position;
            }
        }
        else if ( flyingFlg == true && dis < 0.5f)
        {
			flyingFlg = false;
			flyingEndPos = this.transform.position;
			flyingDist = Vector2.Distance(flyingStartPos, flyingEndPos);

			jumpFlgResetCheck();
			
			if(flyingDist > 4f && animwork.GetBool("TURN") == false){
				animwork.SetBool("JUMP",false);
				animwork.SetTrigger("CONTACT");

			}
			
        }
    }

    //キャラクターが逆さまか判定
    public  void RevOn()
    {
        // Only angles strictly between 135 and 225 degrees count as upside down: 180 does, 90 and
        // 225 do not. TURN also makes korokoroCheck spin faster.
        if (this.gameObject.transform.eulerAngles.z > 135f && this.gameObject.transform.eulerAngles.z < 225f)
        {
			//プレイヤーの向きがひっくり返ってる
			PlayerRevFlg = true;
			animwork.SetBool("JUMP",false);
			animwork.SetBool("TURN", true);
			Debug.Log(" player Rev ON!(RevOn)");
        }
        else
        {
			animwork.SetBool("TURN", false);
            PlayerRevFlg = false;
			Debug.Log(" player Rev OFF!(RevOn)");
		}
    }


    public void RevOff()
    {
        PlayerRevFlg = false;
		animwork.SetBool("TURN", false);	
		Debug.Log(" player Rev OFF!(RevOff)");
	}
	
	
	//ATMに当たって飛んでいる時のモーション
	public void HitAnimSet(){	
	animwork.SetTrigger("HIT");	
		
	//コイン散りばめる
	float x = this.transform.position.x;
	float y = this.transform.position.y;
	
	// The coin effect appears one unit above the player at z -11.
	Instantiate(coinPart, new Vector3(x, y+1, -11), Quaternion.identity);
	gsCtrl.coinDrop ();
	
		Debug.Log(" hit anime start ");
	}
	
	private void flyingInit(){
		// Starting the best at -0.1 makes the flyingDistChg call below send a distance of 0.
		flyingDistOld = -0.1f;
		flyingDist = 0f;
		flyingFlg = false;
		
		flyingStartPos.Normalize();
		flyingEndPos.Normalize();
		flyingDistChg();
	}
	
	
	private void flyingDistChg(){
		// Only a new best flight reaches the controller, so FlyingDist holds the longest flight
		// since play began.
		if(flyingDistOld < flyingDist){
			gsCtrl.FlyingDist = flyingDist;
			flyingDistOld = flyingDist;
			flyingFlg = false;
		}
	}
	
	//走行距離
	private void PlayerMovDistInit(){
		gsCtrl.PlayerMovDist = 0.0f;
	}
	
	private void PlayerMovDistChange(){
		if(gsw == gameSW.Loop || gsw == gameSW.Count1 ||
			gsw == gameSW.Count2 || gsw == gameSW.Count3 || gsw == gameSW.CountGo	){
			
			// Uses the local x position; 12.5 shows "12.50m" and 0.5 shows ".50m", since the
			// format has no leading zero.
			gsCtrl.PlayerMovDist = this.transform.localPosition.x;
			distext.text = gsCtrl.PlayerMovDist .ToString(".00m");
		}
	}

    /// <summary>
    /// Upright uses a fixed speed of 1.5; upside down, the spin grows with speed: 30 gives 1.5 and
    /// 60 gives 2.5.
    /// </summary>
    private void korokoroCheck()
    {
        //逆さま？//向き
        if (!animwork.GetBool("TURN"))
        {
            //逆さまじゃないとき
            animwork.speed = 1.5f;
            return;
        }
        //逆さまなら速度対応して回転数増やす
        float sp = gsCtrl.Speed / 30f;
		anmSpeed = animwork.speed = 0.5f + sp;
	}


	
	//地面との当たり判定
	private void TerrainCollInit(){
		TcolFlg = false;	//地形に乗っているかの判定
		TcolFlgON = false;	//地形に乗った瞬間だけtrue
		
		// NameToLayer returns -1 when no layer has that name.
		TerLayerNum = LayerMask.NameToLayer("Terrain2D");
	}
	//　OnCollision　＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊
	void OnCollisionEnter2D(Collision2D col2d)
    {
		
		if(col2d.gameObject.layer == TerLayerNum){
			TcolFlg = true;		//地形に乗っているかの判定
			// TcolFlgON is true only for the entering contact; the next stay callback clears it.
			TcolFlgON = true;	//地形に乗った瞬間だけtrue
			animwork.SetBool("JUMP",false); 
		}
		
	}
	
	void OnCollisionStay2D(Collision2D col2d)
    {
		
		if(col2d.gameObject.layer == TerLayerNum){
			TcolFlg = true;		//地形に乗っているかの判定
			TcolFlgON = false;	//地形に乗った瞬間だけtrue
		}
		
	}
	
	void OnCollisionExit2D(Collision2D col2d)
    {
		
		if(col2d.gameObject.layer == TerLayerNum){
			TcolFlg = false;		//地形に乗っているかの判定
			TcolFlgON = false;	//地形に乗った瞬間だけtrue
		}
		
	}

#endregion
}
