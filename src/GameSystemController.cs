using UnityEngine;

/// <summary>
/// State of one run, shared by the players, the HUD and the items: game state, lives, coins,
/// distances, countdown texts and the four checkpoints the result post rests on.
/// </summary>
public class GameSystemController : MonoBehaviour {

	// The first member is the value before the game sets its state.
	public enum State {
		NONE,
		PLAYING, PAUSE, PAUSE_GIVEUP, PAUSE_CANCEL,
		CLEAR, CLEAR_EFFECT, RESULT, RESULT_RETRY, RESULT_MENU, RETURN_RETRY, RETURN_MENU,
		GAMEOVER, GAMEOVER_WAIT, GAMEOVER_RETRY, GAMEOVER_MENU,
		STAMINA_ZERO, STAMINA_ZERO_MENU,
		ERROR_NETWORK, ERROR_NETWORK_RETRY, ERROR_NETWORK_MENU,
		ERROR_ACCESS, ERROR_ACCESS_RETRY, ERROR_ACCESS_MENU,
		ERROR_CHEAT, ERROR_CHEAT_MENU,
		MAINTENANCE, MAINTENANCE_MENU
	}

	// Play time and coin counts at the moment a checkpoint was entered.
	public class CheckPoint {
		public bool Entry;
		public float CheckTime;
		public int CoinG, CoinS, CoinC;
	}

	public State state;
	public int Life = 3;						// UIController sets 3 (story) or 1 (challenge)
	public int Score, Coin, CoinG, CoinS, CoinC;
	public float Speed, FlyingDist, PlayerMovDist, playTimer;
	public string StartCount, ReStartCount;		// countdown texts shown by UIController
	public Color StartCountCol;
	public bool ReverseFlg, DashFlg, JumpFlg, GiveUpFlg, UIReset, isMagnet, isMagic;
	public CheckPoint[] ChkPt = { new CheckPoint (), new CheckPoint (), new CheckPoint (), new CheckPoint () };

	// Only the first entry of checkpoint n (0-3) is recorded.
	public void checkPointSet (int n) {
		CheckPoint cp = ChkPt [n];
		if (cp.Entry) return;
		cp.Entry = true;
		cp.CheckTime = playTimer;
		cp.CoinG = CoinG;
		cp.CoinS = CoinS;
		cp.CoinC = CoinC;
	}

	// True only when all four checkpoints were entered.
	public bool checkPointGet () {
		foreach (CheckPoint cp in ChkPt) {
			if (!cp.Entry) return false;
		}
		return true;
	}

	// A hit scatters half of each coin kind, rounded down.
	public void coinDrop () {
		int g = CoinG / 2, s = CoinS / 2, c = CoinC / 2;
		CoinG -= g;
		CoinS -= s;
		CoinC -= c;
		Coin -= g + s + c;
	}
}
