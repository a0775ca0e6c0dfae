/*
 * Builds an endless track from terrain prefabs, made children of this object. It places five flat
 * pieces at start, then one randomly chosen piece each time the target has moved the last piece's
 * length. NextPos holds where the next piece begins. The player's travelled distance picks a
 * difficulty row (0–5), and that row weights the piece types. Each random piece is then given a
 * row of coins, dropped onto its terrain by downward circle casts.
 */
using UnityEngine;

public class mapCreate : MonoBehaviour {

	[Header("マップ生成する際の、ターゲットオブジェクトを設定")]
	public GameObject targetObj;
	/// <summary>
	/// The target's local x when the last piece was requested. The next request fires once the
	/// target has moved about BeforeAdd.x beyond it.
	/// </summary>
	private float TagPosX;

	/// <summary>
	/// Starts as WAIT, the enum's zero value.
	/// </summary>
	private TagSWNum tagsw; 

	/// <summary>
	/// Indexed by MapTableNum, so it must hold 19 prefabs in that order, matching the 19 entries of
	/// obj_end_pos.
	/// </summary>
	[Header(" マップのPrefabデータを設定"), 
		Tooltip ("平地・坂・ジャンプ・浮島の順に配列する")]
	public GameObject[] mapObjOrigin;
	
	// 格納されたオブジェから作成する

	[Header("マップ生成する際の、コインオブジェクト")]
	public GameObject coinObjB;
	public GameObject coinObjS;
	public GameObject coinObjG;



	// Track_Normal( 1 - 4 ),Track_Slope(1 - 7),Track_Jump(1 - 2),Track_Float1(1 - 2),Track_Up(1 - 4)
	private enum MapNum
	{
		MNORMAL = 0, MSLOPE, MJUMP, MFLOAT, MUP,
	}
	
	/// <summary>
	/// Flat index shared by mapObjOrigin and obj_end_pos: the group's first entry plus the
	/// selection number. For example, MSLOPE1 (4) + 2 gives entry 6.
	/// </summary>
	private enum MapTableNum
	{
		MNORMAL1 = 0,
		MNORMAL2, MNORMAL3,MNORMAL4,MSLOPE1,MSLOPE2,MSLOPE3,MSLOPE4,MSLOPE5,MSLOPE6,MSLOPE7,
		MJUMP1,MJUMP2, MFLOAT1, MFLOAT2, MUP1,MUP2,MUP3,MUP4
	}

	private enum TagSWNum
	{
		WAIT = 0, CHANGE, MAPSET
	}

	private GameSystemController gsc;
	/// <summary>
	/// Difficulty row into the tab_ tables, refreshed from distance before each random piece.
	/// </summary>
	private int map_part_rand_num;

	/// <summary>
	/// In every row the five rate tables sum to 10, which matches the Random.Range(0,10) roll in
	/// MapObjRandSet.
	/// </summary>
	private int [] tab_rate_normal = new int [] { 3,3,2,1,1,1 };
	private int [] tab_rate_slope = new int [] { 2,2,1,2,2,1 };
	private int [] tab_rate_jump =  new int [] { 2,1,2,2,1,2 };
	private int [] tab_rate_float = new int [] { 2,2,3,3,4,5 };
	private int [] tab_rate_up = new int [] { 1,2,2,2,2,1 };
	
	/// <summary>
	/// Largest random offset for floating pieces in each row, growing with difficulty.
	/// </summary>
	private float [] tab_float_gap = new float [] { 1f,1.5f,2f,3f,4f,5f };

	//				                        	 平地  平地   平地  平地     波     波     波   坂       坂      坂     坂     ジャ   ジャ     浮１    浮２    上り  上り  上り  上り   
	private Vector2[] obj_end_pos = new Vector2[] {  new Vector2(40f,0f), new Vector2(40f,0f), new Vector2(40f,0f), new Vector2(40f,0f), new Vector2(40f,-20f), new Vector2(40f,-20f), new Vector2(40f,-20f), 
													 new Vector2(80f,-20f), new Vector2(80f,-20f), new Vector2(80f,-20f), new Vector2(80f,-20f), new Vector2(40f,-20f), new Vector2(40f,-20f),
													 new Vector2(40f,0f), new Vector2(40f,0f), new Vector2( 80f,10f ), new Vector2( 80f,14f ), new Vector2( 80f,20f ), new Vector2( 80f,20f ) };
	// マップが生成される時の座標
	// 親オブジェクトから見た座標なので、現在の位置を足して計算する必要がある


	// NEXTマップの計算用( 親の座標が変更されるまで、毎回Zero開始 )
	private Vector2 NextPos = new Vector2( -20f,0f );
	/// <summary>
	/// End offset of the most recently placed piece. Its x sets the travel needed before the next
	/// request. After MapSet, NextPos minus this gives that piece's start x.
	/// </summary>
	private Vector2 BeforeAdd = new Vector2( 0f,0f );

	private void Awake()
	{
	}

	// Use this for initialization
	private void Start () {
		gsc = GameObject.Find("GameSystemController").GetComponent<GameSystemController>();
		MapInit();
		TargetObjPosInit();
	}
	
	// Update is called once per frame
	private void Update () {	

		TargetObjPosCheck();
	}

	private void MapInit()
	{
		// The pieces start at NextPos (-20,0). Each flat piece is 40 long, so after five of them
		// NextPos.x is 180. These starting pieces get no coins.
		for(int i=0;i<5;i++)
		{
			int sel = MapRandSel( MapNum.MNORMAL );
			MapSet( MapNum.MNORMAL,sel );
		}
	}

	// 次のコース選択
	private void MapObjRandSet()
	{

		int track_n = tab_rate_normal[map_part_rand_num];
		int track_s = tab_rate_slope[map_part_rand_num];
		int track_j = tab_rate_jump[map_part_rand_num];
		int track_f = tab_rate_float[map_part_rand_num];
		int track_u = tab_rate_up[map_part_rand_num];

		int rand_num = 0;

		// The roll is compared with running sums. For row 0 (3,2,2,2,1): 0–2 gives flat, 3–4
		// slope, 5–6 jump, 7–8 float and 9 up.
		int result = Random.Range(0,10);

		// 平坦ルート
		if( result < track_n ) {
			rand_num = MapRandSel( MapNum.MNORMAL );
			MapSet( MapNum.MNORMAL,rand_num );
		}
		// 坂ルート
		else if( result < ( track_n + track_s) )
		{
			rand_num = MapRandSel( MapNum.MSLOPE );
			MapSet( MapNum.MSLOPE,rand_num );
		}
		// ジャンプ台ルート
		else if( result < ( track_n + track_s + track_j))
		{
			rand_num = MapRandSel( MapNum.MJUMP );
			MapSet( MapNum.MJUMP,rand_num );
		}
		// 浮遊島ルート
		else if( result < (track_n + track_s + track_j + track_f) )
		{
			rand_num = MapRandSel( MapNum.MFLOAT );
			MapSet( MapNum.MFLOAT,rand_num );
		}
		// 上り坂ルート
		else
		{
			rand_num = MapRandSel( MapNum.MUP );
			MapSet( MapNum.MUP,rand_num );
		}

		// Runs after MapSet, so the coin casts line up with the piece just placed.
		coinSetCheck();
	}
	

	// マップのタイプにあわせて、当選番号を返す
	private int MapRandSel( MapNum num )
	{	
		// The exclusive upper bounds equal each group's piece count: 4, 7, 2, 2 and 4.
		int sel = 0;
		
		switch( num )
		{
		case MapNum.MNORMAL:
			sel = Random.Range( 0,4 );
			break;
		case MapNum.MSLOPE:
			sel = Random.Range( 0,7 );
			break;
		case MapNum.MJUMP:
			sel = Random.Range( 0,2 );
			break;
		case MapNum.MFLOAT:
			sel = Random.Range( 0,2 );
			break;
		case MapNum.MUP:
			sel = Random.Range( 0,4 );
			break;
		default:
			break;
			
		}
		
		return sel;
	}
	
	
	/// <summary>
	/// Instantiates piece cnum of group num at NextPos plus any float offset, then advances NextPos
	/// by that piece's end offset.
	/// </summary>
	private void MapSet( MapNum num, int cnum )
	{
		GameObject gobj,setObj;
		Vector3 pos;
		Vector2 endpos;
		Vector2 addition = new Vector2( 0f,0f );

		float f_gap_x,f_gap_y,f_gap;
		int tablenum;

		switch( num )
		{
		case MapNum.MNORMAL:
			tablenum = (int)MapTableNum.MNORMAL1 + cnum;
			break;
		case MapNum.MSLOPE:
			tablenum = (int)MapTableNum.MSLOPE1 + cnum;
			break;
		case MapNum.MJUMP:
			tablenum = (int)MapTableNum.MJUMP1 + cnum;
			break;
		case MapNum.MFLOAT:
			tablenum = (int)MapTableNum.MFLOAT1 + cnum;

			// Float piece 0 is shifted randomly by up to ±gap on both axes. Piece 1 only drops, by
			// up to twice the gap; for example, in row 2 (gap 2) its y offset lies between -4 and
			// 0.
			if( cnum == 0 )
			{
				f_gap = tab_float_gap[map_part_rand_num];
				f_gap_x = Random.Range(-f_gap,f_gap);
				f_gap_y = Random.Range(-f_gap,f_gap);
				addition = new Vector2(f_gap_x,f_gap_y);
			}
			else
			{
				f_gap = tab_float_gap[map_part_rand_num];
				f_gap_x = 0;
				f_gap_y = Random.Range(-(f_gap*2),0);
				addition = new Vector2(f_gap_x,f_gap_y);
			}
			break;
		case MapNum.MUP:
			tablenum = (int)MapTableNum.MUP1 + cnum;
			break;
		default:
			tablenum = 0;
			break;
		}
		
		gobj = mapObjOrigin[tablenum];
		endpos = obj_end_pos[tablenum];


		// Beforeの次の位置＝次位置計算用のBeforeを、計算
		BeforeAdd = endpos;

		pos = new Vector3( NextPos.x + addition.x,NextPos.y + addition.y,5.0f);
		setObj = Instantiate(gobj, pos,Quaternion.identity) as GameObject;
		setObj.transform.parent = this.transform;

		// Only addition.y carries into later pieces. addition.x moves just this piece, so the next
		// piece starts at the unshifted end.
		NextPos += new Vector2( endpos.x,endpos.y + addition.y );
	}


	private void TargetObjPosInit()
	{
		TagPosX = targetObj.transform.localPosition.x;
	}

	private void TargetObjPosCheck()
	{
		// In WAIT, this fires once the target's local x reaches within 1 of TagPosX plus the last
		// piece's length. For example, with TagPosX 0 and a 40-long piece it fires at x 39. It
		// then resets TagPosX, and the following frame places a piece.
		float tpos = TagPosX + BeforeAdd.x;
		float cpos = targetObj.transform.localPosition.x;

		switch( tagsw )
		{
		case TagSWNum.WAIT:
			if( tpos <= ( cpos + 1 ) ) {
				TargetObjPosInit();
				tagsw = TagSWNum.MAPSET;
			}

			break;
		case TagSWNum.MAPSET:
			// Each 1000 units of distance is one row; 2500 gives row 2, and 6000 or more is
			// clamped to row 5.
			map_part_rand_num = (int)( gsc.PlayerMovDist / 1000);
			if(  map_part_rand_num >= 6 ) map_part_rand_num = 5;

			MapObjRandSet();

			tagsw = TagSWNum.WAIT;

			break;
		}
	}
	
	private void coinSetCheck()
	{
		// Bit mask for the Terrain2D layer, so the casts hit only terrain.
		int layerTerrain = 1 << LayerMask.NameToLayer("Terrain2D");

		float rx = Random.Range(0f,10f);
		float add_y,add_x;
		Vector3 pos;
		GameObject setobj,cobj;
		int counter;


		//　確率計算
		int random = Random.Range(0,100);
		// 銅６０ー銀３０ー金１０
		if( random < 60 ) {
			setobj = coinObjB;
			add_y = Random.Range(3f,5f);
			counter = Random.Range(3,6);
		} 
		else if( random < 90 ) {
			setobj = coinObjS;
			add_y = Random.Range(5f,8f);
			counter = Random.Range(3,6);
		}
		else 
		{
			setobj = coinObjG;
			add_y = Random.Range(8f,11f);
			counter = Random.Range(3,5);
		}

		for(int i=0;i<counter;i++)
		{
			add_x = i * 3;
			// Coins are 3 units apart, and each cast starts 5 units above the new piece's start
			// height and reaches 20 down. For example, with rx 4 and i 2, x is the start plus 15.
			// A coin appears only where the cast hits terrain.
			Vector2 hitpos = new Vector2(rx + 5f + add_x,5f) + (NextPos-BeforeAdd);
			RaycastHit2D hit = Physics2D.CircleCast(hitpos, 0.5f, Vector2.down,20,layerTerrain);

			if( hit.collider != null )
			{
				pos = new Vector3(hit.point.x,hit.point.y+add_y,3f);
				cobj = Instantiate( setobj,pos, Quaternion.identity) as GameObject;
			}		
		}	
	}
}
