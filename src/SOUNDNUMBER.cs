/// <summary>
/// Sound effect IDs passed to SoundManager.PlaySE; the values run from 0 to 13.
/// </summary>
public enum SOUNDNUMBER {
//サウンドのキューをenum型で定義する。　キューシートの並び順参照
JUMP,
SUZU,
HIT,
HITBIG,
TURARA,
COIN,
DASH,
MAGNET,
MITEM,
BUTTON,
GAMEOVER,
STAGECLEAR,
CHECKPOINT,
YUKIHIT
}
