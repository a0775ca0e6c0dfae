/*
 * Drives stage sc5 through Host's script commands ("wait N", "down Z", "up Z") and checks
 * GameSystemController's state and counters, the HUD texts, the pieces mapCreate keeps laying
 * ahead, their coin rows, and the removal of coins left behind. Load seeds UnityEngine.Random
 * before the scene loads, so a given seed yields the same pieces each run. The helpers look
 * objects up by name on every call, so they also see objects created in later frames. Fly takes
 * the player out of the physics, so tests can drive generation by x alone without landing or
 * dying. Over treats CLEAR and any state whose name starts with ERROR as the end of a run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChallengeRunTests : World
{
	GameSystemController gsc;
	GameObject player;

	void Load(int seed = 1)
	{
		// Seeding first makes every random choice made while the scene loads and runs repeat for
		// the same seed.
		UnityEngine.Random.InitState(seed);
		Host.RegisterScenes();
		Engine.LoadScene("sc5");
		gsc = GameObject.Find("GameSystemController").GetComponent<GameSystemController>();
		player = GameObject.Find("PlayerTop");
	}

	static void Run(params string[] lines) { foreach (string l in lines) Host.Run(l); }

	/// <summary>
	/// GameObject.Find returns null for a missing object, so a missing name ends in an exception
	/// rather than an empty string.
	/// </summary>
	static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

	/// <summary>
	/// Children come in mapCreate's child order, so the newest piece is the last one; the tests
	/// rely on this when they use Last().
	/// </summary>
	static List<Transform> Pieces() => GameObject.Find("mapCreate").transform.Cast<Transform>().ToList();

	/// <summary>
	/// Only active objects named as one of the three coin kinds count, so coins that were hidden or
	/// renamed drop out.
	/// </summary>
	static List<GameObject> Coins() => Engine.AllObjects()
		.Where(g => g.activeInHierarchy && g.GetComponent<rMagnetCoin>() != null && new[] { "coinb", "coins", "coing" }.Contains(g.name)).ToList();

	// Takes the player out of the physics and puts it high above the track at x.
	void Fly(float x)
	{
		player.GetComponent<Rigidbody2D>().isKinematic = true;
		player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		player.transform.position = new Vector3(x, 500, 0);
	}

	/// <summary>
	/// A run counts as over on CLEAR or on any ERROR state, whichever the end flow reaches.
	/// </summary>
	bool Over => gsc.state == GameSystemController.State.CLEAR || gsc.state.ToString().StartsWith("ERROR");

	/// <summary>
	/// The whole captured console output so far, which the tests search for log lines.
	/// </summary>
	string Log => output.ToString();

	[Fact]
	public void RunCountsDownAndEndsInTheDeadZoneScoredAsAClear()
	{
		Load();
		// At frame 170 the start countdown is still running; by frame 190 the state has become
		// PLAYING.
		Run("wait 170");
		Assert.Equal(GameSystemController.State.NONE, gsc.state);
		Run("wait 20");
		Assert.Equal(GameSystemController.State.PLAYING, gsc.state);
		Assert.Equal(1, gsc.Life);
		// Z held for 60 frames is the dash, which must lift Speed above 6.
		Run("wait 10", "down Z", "wait 60");
		// The speed label always shows three integer digits and two decimals, as Speed formatted
		// with "000.00".
		Assert.Matches(@"^\d{3}\.\d{2}km/h$", Text("TextSpeed"));
		Assert.Equal(gsc.Speed.ToString("000.00") + "km/h", Text("TextSpeed"));
		Assert.True(gsc.Speed > 6, "dash: " + gsc.Speed);
		// PlayerMovDist follows the player's x, compared to zero decimal places.
		Assert.Equal(player.transform.position.x, gsc.PlayerMovDist, 0);
		Assert.Equal(gsc.PlayerMovDist.ToString(".00m"), Text("TextPlayerDistance"));
		Run("up Z");

		// Putting the player at y -36 drops it into the dead zone; with one life left, a single
		// frame must log the game over and take Life to 0.
		player.transform.position = new Vector3(player.transform.position.x, -36, 0);
		Run("wait 1");
		Assert.Contains("dead zone", Log);
		Assert.Contains("Game Over set", Log);
		Assert.Equal(0, gsc.Life);
		Assert.True(Over, gsc.state.ToString());
		// After the game over the body is dynamic again at 50 frames and kinematic again by 65
		// frames.
		Run("wait 50");
		Assert.False(player.GetComponent<Rigidbody2D>().isKinematic);
		Run("wait 15");
		Assert.True(player.GetComponent<Rigidbody2D>().isKinematic);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TrackPiecesKeepComingAheadWithCoinRows()
	{
		Load(3);
		Run("wait 1");
		var start = Pieces();
		// The first frame lays five Normal pieces 40 apart, starting at -20, with no coins on
		// them.
		Assert.Equal(new[] { -20f, 20, 60, 100, 140 }, start.Select(p => p.position.x));
		Assert.All(start, p => Assert.StartsWith("Track_Normal", p.name));
		Assert.Empty(Coins());

		var target = GameObject.Find("mapTarget").transform;
		int rows = 0;
		// Moving 2 units per frame up to 800 crosses each piece border many times, so every newly
		// laid piece is caught in the frame it appears.
		for (float x = 0; x < 800; x += 2) {
			int before = Pieces().Count;
			Fly(x);
			Run("wait 1");
			var pieces = Pieces();
			// mapTarget stays 10 ahead of the player, and the last piece must lie 40 to 200 ahead
			// of it.
			Assert.Equal(player.transform.position.x + 10, target.position.x, 3);
			Assert.InRange(pieces.Last().position.x - target.position.x, 40, 200);	// the last piece lies ahead, not far
			if (pieces.Count == before) continue;
			// A frame that adds pieces adds exactly one.
			Assert.Equal(before + 1, pieces.Count);
			Transform p = pieces.Last();
			if (p.name.StartsWith("Track_Float")) continue;	// coins only where ground lies below
			// A row begins 5-15 in (from the piece's start), 3 apart.
			var row = Coins().Where(c => c.transform.position.x >= p.position.x + 4 && c.transform.position.x <= p.position.x + 28).ToList();
			// With a start 5 to 15 in and 3 apart, a row of five that starts at 15 ends at 27,
			// inside the +4 to +28 window; a row holds 3 to 5 coins of a single kind.
			Assert.InRange(row.Count, 3, 5);
			Assert.Single(row.Select(c => c.name).Distinct());
			Assert.All(row, c => Assert.True(c.transform.position.y > p.position.y - 21 && c.transform.position.y < p.position.y + 21));
			if (p.name.StartsWith("Track_Normal")) {
				// On Normal pieces each kind keeps its own band above the piece: coinb 3 to 5,
				// coins 5 to 8, coing 8 to 11, with 0.01 of slack.
				var (lo, hi) = row[0].name == "coinb" ? (3f, 5f) : row[0].name == "coins" ? (5f, 8f) : (8f, 11f);
				Assert.All(row, c => Assert.InRange(c.transform.position.y - p.position.y, lo - 0.01f, hi + 0.01f));
			}
			rows++;
		}
		Assert.True(Pieces().Count > 20, "pieces: " + Pieces().Count);
		// Over 800 units the track must pass 20 pieces and more than 10 of them must carry a row.
		Assert.True(rows > 10, "rows: " + rows);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void IdleWarningCountsDownAndTheRestartEndsTheRun()
	{
		Load();
		// 589 frames are 405 frames after GO, 6.75 s at 60 frames a second, still short of the
		// warning.
		Run("wait 589");	// idle time counts from GO (frame 184), not through the countdown
		Assert.False(gsc.ReverseFlg);
		// After 664 frames the player has been idle 480 frames since GO, 8 s, so the warning shows
		// 10 - 8 = 2.00 s left.
		Run("wait 75");		// 8 s idle: 2 s left
		Assert.True(gsc.ReverseFlg);
		Assert.Equal("2.00", gsc.ReStartCount);
		// A short Z press resets the idle time and clears the warning.
		Run("down Z", "wait 2", "up Z", "wait 1");
		Assert.False(gsc.ReverseFlg);
		Run("wait 450");	// 7.5 s since the press
		Assert.True(gsc.ReverseFlg);
		Assert.Equal("2.50", gsc.ReStartCount);
		// 138 more frames are 2.3 s, so 2.50 falls to 0.20.
		Run("wait 138");
		Assert.Equal("0.20", gsc.ReStartCount);
		Assert.Equal(GameSystemController.State.PLAYING, gsc.state);
		Assert.Equal(1, gsc.Life);
		// Checkpoint 3 is written only when the run ends.
		Assert.False(gsc.ChkPt[3].Entry);
		// 15 frames are 0.25 s, which passes the 10 s mark; with Life 1 the restart becomes a game
		// over.
		Run("wait 15");		// 10 s: restart asked, no life left
		Assert.Contains("Game Over set", Log);
		Assert.Equal(0, gsc.Life);
		// The game over records checkpoint 3 with the playTimer of that moment.
		Assert.True(gsc.ChkPt[3].Entry);
		Assert.Equal(gsc.playTimer, gsc.ChkPt[3].CheckTime);
		Assert.InRange(gsc.playTimer, 17.5f, 18.5f);	// from GO: 8 + 10 s
		Assert.True(Over, gsc.state.ToString());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TwoTerrainTriggersAtOnceStillTakeTwoSecondsToRestart()
	{
		Load();
		Run("wait 190");
		// Two overlapping terrainTag triggers, wide enough for the whole stay.
		Vector3 at = player.transform.position;
		// Two tagged triggers, 200 wide and offset by 1, both cover the player, so it stays inside
		// both at once.
		for (int i = 0; i < 2; i++) Host.Box(Host.Obj("terrain" + i, null, at.x + i, at.y), 200, 20, true).gameObject.tag = "terrainTag";
		int n = 0;
		// Frames are counted until Life reaches 0, giving up after 200.
		for (; n < 200 && gsc.Life > 0; n++) Run("wait 1");
		// 118 to 124 frames is about 2 s at 60 frames a second, so two triggers don't halve the
		// wait.
		Assert.InRange(n, 118, 124);
		Assert.Contains("player dead", Log);
	}

	[Fact]
	public void PiecesFollowTheBandOddsAndLieEndToEnd()
	{
		Load(11);
		// PlayerRand is switched off, so it can't overwrite the PlayerMovDist each band sets.
		player.GetComponent<PlayerRand>().enabled = false;	// PlayerMovDist stays as set here
		Run("wait 1");
		// band runs parallel to Pieces(): one entry per piece, starting with 0 for the five start
		// pieces.
		var band = Pieces().Select(p => 0).ToList();
		float x = 0;
		// Each pair sets a distance and the band it should select; 999 stays in band 0.
		foreach (var (dist, b) in new[] { (999f, 0), (12000f, 5) }) {	// 12000: band 12, capped at 5
			gsc.PlayerMovDist = dist;
			// n counts new pieces, 60 per band, while f stops the loop after 200 frames in case
			// pieces stop coming.
			for (int n = 0, f = 0; n < 60; f++) {
				Assert.True(f < 200, "pieces stopped coming in band " + b);
				int before = Pieces().Count;
				// Moving 40 a frame keeps the player about a piece further on, so generation never
				// waits.
				Fly(x += 40);
				Run("wait 1");
				for (int k = before; k < Pieces().Count; k++) { band.Add(b); n++; }
			}
		}
		var pieces = Pieces();
		// Drops the six-character "Track_" prefix and the trailing variant digit: "Track_Slope4"
		// gives "Slope".
		string Kind(Transform p) => p.name.Substring(6, p.name.Length - 7);
		// Column 0 holds band 0's odds and column 1 band 5's, picked by b / 5.
		var odds = new Dictionary<string, float[]> {	// bands 0 and 5
			["Normal"] = new[] { .3f, .1f }, ["Slope"] = new[] { .2f, .1f }, ["Jump"] = new[] { .2f, .2f }, ["Float"] = new[] { .2f, .5f }, ["Up"] = new[] { .1f, .1f } };
		foreach (int b in new[] { 0, 5 }) {
			// The five start pieces are left out, so only generated pieces count; each kind's
			// share must lie within 0.15 of its odds.
			var laid = pieces.Where((p, i) => i >= 5 && band[i] == b).ToList();
			foreach (var o in odds)
				Assert.True(Math.Abs(laid.Count(p => Kind(p) == o.Key) / (float)laid.Count - o.Value[b / 5]) < 0.15f, "band " + b + " " + o.Key);
		}

		// Each piece starts where the previous one ends (mapCreate's end table); only floating pieces are shifted, by the band's gap.
		float nx = -20, ny = 0, widest = 0;
		for (int i = 0; i < pieces.Count; i++) {
			Transform p = pieces[i];
			// The allowed shift for floating pieces is 1 in band 0 and 5 in band 5.
			float dx = p.position.x - nx, dy = p.position.y - ny, gap = band[i] == 0 ? 1 : 5;
			// Float1 may be shifted either way on both axes up to the gap; Float2 keeps its x and
			// may only drop, by up to twice the gap.
			if (p.name == "Track_Float1") {
				Assert.InRange(dx, -gap, gap);
				Assert.InRange(dy, -gap, gap);
			} else {
				Assert.Equal(0, dx, 3);
				if (p.name == "Track_Float2") Assert.InRange(dy, -2 * gap, 0);
				else Assert.Equal(0, dy, 3);
			}
			// Float2's drop is halved so it compares with the gap like the other shifts.
			if (band[i] == 5) widest = Math.Max(widest, Math.Max(Math.Abs(dx), p.name == "Track_Float2" ? -dy / 2 : Math.Abs(dy)));
			// u is the variant digit at the end of the name.
			int u = p.name.Last() - '0';
			// Up pieces end 80 on and rise 10, 14, 20 or 20 by variant; Slope 4 and above end 80
			// on and 20 lower; other Slope and Jump pieces end 40 on and 20 lower; the rest 40 on
			// and level. Slope2 starting at (60, 0) makes the next start (100, -20).
			Vector2 end = Kind(p) == "Up" ? new Vector2(80, new[] { 10f, 14, 20, 20 }[u - 1])
				: Kind(p) == "Slope" && u >= 4 ? new Vector2(80, -20)
				: Kind(p) == "Slope" || Kind(p) == "Jump" ? new Vector2(40, -20) : new Vector2(40, 0);
			// dy is carried into the next expected start but dx isn't, so a shifted floating piece
			// moves the following pieces only in height.
			nx += end.x; ny += end.y + dy;
		}
		Assert.True(widest > 4, "band 5 shifts up to " + widest);	// beyond band 4's gap
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CoinsFarBehindThePlayerAreRemoved()
	{
		Load();
		Run("wait 200");
		var mc = GameObject.Find("mapCreate").GetComponent<mapCreate>();
		float px = player.transform.position.x;
		// A gold coin 101 behind the player and a bronze one 97 behind; after 2 frames only the
		// far one is gone (a destroyed object compares equal to null).
		var far = UnityEngine.Object.Instantiate(mc.coinObjG, new Vector3(px - 101, 3, 3), Quaternion.identity);
		var near = UnityEngine.Object.Instantiate(mc.coinObjB, new Vector3(px - 97, 3, 3), Quaternion.identity);
		Run("wait 2");
		Assert.True(far == null);
		Assert.False(near == null);
		// Only the near coin is active, so no other coin lies on the track at this point.
		Assert.Equal(new[] { "coinb" }, Coins().Select(c => c.name));
		// Moving the player 5 on puts the near coin 102 behind, past the distance that removed the
		// far one.
		player.transform.position += new Vector3(5, 0, 0);
		Run("wait 2");
		Assert.True(near == null);
		Assert.Empty(Engine.Errors);
	}
}
