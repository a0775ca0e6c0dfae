/*
 * Builds a bare scene: a GameSystemController, a kinematic player tagged Player with a collider,
 * and four trigger checkpoints at x 10, 20, 30 and 40, each rcheckPoinyCtrl given its chknum. The
 * player is moved into each checkpoint in turn and back up, with playTimer and coin counts set
 * just before each entry, and checkPointGet must turn true only after the fourth. A second entry
 * into checkpoint 1 with new values must leave every stored record as first written.
 */
using UnityEngine;
using Xunit;

public class CheckPointTests : World
{
	[Fact]
	public void EachCheckpointRecordsItsFirstEntryOnly()
	{
		var gs = new GameObject("GameSystemController").AddComponent<GameSystemController>();
		var player = new GameObject("PlayerTop") { tag = "Player" };
		player.AddComponent<Rigidbody2D>().isKinematic = true;
		player.AddComponent<BoxCollider2D>();
		player.transform.position = new Vector3(0, 50, 0);
		for (int n = 0; n < 4; n++) {
			var cp = new GameObject("CheckPoint" + n);
			cp.transform.position = new Vector3(10 * (n + 1), 0, 0);
			cp.AddComponent<BoxCollider2D>().isTrigger = true;
			cp.AddComponent<rcheckPoinyCtrl>().chknum = n;
		}
		// One frame lets the new components start before any trigger is checked.
		Engine.Frame();

		for (int n = 0; n < 4; n++) {
			Assert.False(gs.checkPointGet());
			gs.playTimer = 5f * (n + 1);
			gs.CoinG = n; gs.CoinS = 2 * n; gs.CoinC = 3 * n;
			player.transform.position = new Vector3(10 * (n + 1), 0, 0);
			// Two frames inside and two outside give the trigger its enter and exit before the
			// next checkpoint.
			Engine.Frames(2);
			player.transform.position = new Vector3(0, 50, 0);
			Engine.Frames(2);
		}
		Assert.True(gs.checkPointGet());

		// Checkpoint 1 at x 20 is entered again with other values, which must not replace its
		// record.
		gs.playTimer = 99f; gs.CoinG = 50;
		player.transform.position = new Vector3(20, 0, 0);
		Engine.Frames(2);
		for (int n = 0; n < 4; n++) {
			Assert.True(gs.ChkPt[n].Entry);
			Assert.Equal(5f * (n + 1), gs.ChkPt[n].CheckTime);
			Assert.Equal(new[] { n, 2 * n, 3 * n }, new[] { gs.ChkPt[n].CoinG, gs.ChkPt[n].CoinS, gs.ChkPt[n].CoinC });
		}
		Assert.Empty(Engine.Errors);
	}
}
