using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The story course sc1 as the host builds it, driven through keys, the engine's physics and frames.
public class StoryRunTests : World
{
	GameSystemController gs;
	GameObject player;
	PlayerCtrlNew pc;
	Rigidbody2D rb;
	Animator anim;

	static readonly float[] Cp = { 40, 170, 300, 420 };
	static float Top(float x) => x < 120 ? 0 : x < 240 ? -2 : x < 360 ? -4 : -9;
	Vector3 Pos => player.transform.position;
	int Sounds(string se) => output.ToString().Split('\n').Count(l => l.Trim() == "[sound] " + se);

	void Load()
	{
		Host.RegisterScenes();
		Engine.LoadScene("sc1");
		gs = GameObject.Find("GameSystemController").GetComponent<GameSystemController>();
		player = GameObject.Find("PlayerTop");
		pc = player.GetComponent<PlayerCtrlNew>();
		rb = player.GetComponent<Rigidbody2D>();
		anim = player.GetComponentInChildren<Animator>();
	}

	// Loads sc1 and waits out the countdown.
	void Go()
	{
		Load();
		Until(() => gs.state == GameSystemController.State.PLAYING, 200);
	}

	// Runs frames until done (at most max); returns the frames run.
	static int Until(Func<bool> done, int max)
	{
		int n = 0;
		for (; n < max && !done(); n++) Engine.Frame();
		Assert.True(done(), "not reached in " + max + " frames");
		return n;
	}

	// Puts the player on (x, y), moving right at vx.
	void Put(float x, float y, float vx = 5)
	{
		player.transform.position = new Vector3(x, y, 0);
		rb.velocity = new Vector2(vx, 0);
	}

	void OnGround(float x, float vx = 5) => Put(x, Top(x) + 0.4f, vx);

	// A key pressed for one frame, released for the next.
	static void Press(KeyCode k)
	{
		Input.SetKey(k, true);
		Engine.Frame();
		Input.SetKey(k, false);
		Engine.Frame();
	}

	// Waits for the fade and the restart onto `at`; the player stays put until the fade is opaque.
	void RestartsAt(Vector2 at)
	{
		Assert.True(Vector2.Distance(Pos, at) > 1);
		Assert.InRange(Until(() => Vector2.Distance(Pos, at) < 0.05f, 45), 25, 45);
		Assert.Equal(0, player.transform.eulerAngles.z);
		Engine.Frames(32);		// the fade clears
	}

	GameObject Coin(string name, float x) => Engine.AllObjects().First(g => g.name == name && Math.Abs(g.transform.position.x - x) < 0.1f);

	[Fact]
	public void CountdownThenDashPastEveryCheckpointToTheGoal()
	{
		Load();
		Engine.Frames(30);
		Assert.Equal("3", gs.StartCount);
		Assert.InRange(gs.StartCountCol.a, 0.4f, 0.6f);
		Engine.Frames(60);
		Assert.Equal("2", gs.StartCount);
		rb.velocity = Vector2.zero;
		Engine.Frames(1);
		Assert.Equal(5, rb.velocity.x);
		Engine.Frames(59);
		Assert.Equal("1", gs.StartCount);
		Assert.Equal(GameSystemController.State.NONE, gs.state);
		Assert.InRange(Until(() => gs.StartCount == "GO!", 40), 25, 35);
		Assert.Equal(GameSystemController.State.PLAYING, gs.state);

		Host.Run("down Z");
		Until(() => anim.GetBool("YOROKOBI"), 700);
		Assert.True(pc.GetGoalFlg());
		Assert.Equal(GameSystemController.State.CLEAR, gs.state);
		Assert.All(gs.ChkPt, c => Assert.True(c.Entry));
		Assert.Equal(4, Sounds("CHECKPOINT"));
		Assert.InRange(Pos.x, 474, 486);
		Assert.True(rb.velocity.x > 30);

		// Z is still held and X is pressed: neither dash nor jump any more.
		Press(KeyCode.X);
		Engine.Frames(200);
		Assert.True(rb.velocity.magnitude < 0.1f);
		Assert.Equal(PlayerCtrlNew.jmpSW.WAIT, pc.jumpSw);
		Assert.Equal(3, gs.Life);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CoinsCountByKindWhilePlayingAndItemsWork()
	{
		Load();
		Engine.Frames(1);
		GameObject silver = Coin("coins", 54);
		OnGround(54);
		Engine.Frames(2);
		Assert.Equal(0, gs.Coin + Sounds("COIN"));
		Assert.False(silver == null);
		OnGround(0);
		Until(() => gs.state == GameSystemController.State.PLAYING, 200);

		foreach (var (name, x, g, s, c) in new[] { ("coinb", 24f, 0, 0, 1), ("coins", 54, 0, 1, 1), ("coing", 60, 1, 1, 1) }) {
			GameObject coin = Coin(name, x);
			OnGround(x - 0.5f);
			Engine.Frames(2);
			Assert.Equal(new[] { g, s, c }, new[] { gs.CoinG, gs.CoinS, gs.CoinC });
			Assert.True(coin == null);
		}
		Assert.Equal(3, gs.Coin);
		Assert.Equal(3, Sounds("COIN"));

		// Magic: the three OutOfScrChk objects in view become copies of coin4pDummy.
		OnGround(223.5f);
		Until(() => gs.isMagic, 10);
		Assert.Equal(1, Sounds("MITEM"));
		Assert.NotNull(player.transform.Find("NegiEff"));
		Engine.Frames(1);
		Assert.Null(GameObject.Find("OutOfScr0"));
		var made = Engine.AllObjects().Where(o => o.name == "coin4pDummy" && o.transform.position.y > -100).Select(o => o.transform.position.x).OrderBy(v => v);
		Assert.Equal(new[] { 228.5f, 232.5f, 236.5f }, made);
		Assert.Equal(3, Engine.AllObjects().Count(o => o.name == "MagicEff" && o.activeInHierarchy));

		// Magnet: the gold effect for 5 s; the row 3 above the route comes to the player.
		var gold = player.GetComponentInChildren<snoboEffCtrl>().goldfx;
		Assert.False(gold.enabled);
		OnGround(106.5f);
		Until(() => gs.isMagnet, 10);
		Assert.Equal(1, Sounds("MAGNET"));
		Assert.True(gold.enabled);
		Assert.NotNull(player.transform.Find("MagnetEff"));
		int pulled = Until(() => gs.Coin == 6, 120);
		Assert.Equal(new[] { 2, 2, 2 }, new[] { gs.CoinG, gs.CoinS, gs.CoinC });
		Engine.Frames(294 - pulled);		// 300 frames (5 s) from the pickup
		Assert.True(gold.enabled);
		Engine.Frames(10);
		Assert.False(gold.enabled);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void IcicleFallsOnThePlayerAndTheSnowballRollsAway()
	{
		Go();
		OnGround(61);
		(gs.CoinG, gs.CoinS, gs.CoinC, gs.Coin) = (5, 4, 3, 12);
		GameObject turara = GameObject.Find("turara");
		Until(() => Sounds("TURARA") == 1, 30);
		Assert.InRange(Pos.x, 62, 62.2f);
		Assert.True(turara.GetComponent<Animator>().GetBool("SWING"));
		Engine.Frames(15);
		Assert.True(turara.transform.position.y < 12.8f);
		Assert.False(anim.GetBool("HIT"));

		Until(() => Sounds("YUKIHIT") == 1, 120);
		Assert.True(anim.GetBool("HIT"));
		Assert.Equal(new[] { 3, 2, 2, 7 }, new[] { gs.CoinG, gs.CoinS, gs.CoinC, gs.Coin });
		Transform cam = GameObject.Find("YureCam").transform;
		Assert.NotEqual(Vector3.zero, cam.localPosition);
		Engine.Frames(20);
		Assert.Equal(Vector3.zero, cam.localPosition);
		Assert.True(turara == null);
		Assert.Single(Engine.AllObjects(), o => o.name == "turaraPar" && o.activeInHierarchy);
		Assert.Single(Engine.AllObjects(), o => o.name == "coinPart" && o.activeInHierarchy);

		// The snowball is held until the player is within 5 on x, then drops and goes after 1 s still.
		GameObject ball = GameObject.Find("yukidama");
		var body = ball.GetComponent<Rigidbody2D>();
		OnGround(192);
		Engine.Frames(20);
		Assert.True(body.isKinematic);
		Assert.Equal(1, ball.transform.position.y);
		Until(() => !body.isKinematic, 30);
		Until(() => ball.transform.position.y < -1.4f && body.velocity.magnitude < 0.01f, 60);
		Assert.InRange(Until(() => ball == null, 80), 50, 62);
		Assert.Single(Engine.AllObjects(), o => o.name == "darumaPar" && o.activeInHierarchy);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CameraFollowsThePlayer()
	{
		Load();
		Transform cam = GameObject.Find("Main Camera").transform;
		Engine.Frames(10);
		Assert.Equal(Pos.x + 8, cam.position.x, 1);
		Assert.Equal(Pos.y + 4, cam.position.y, 1);
		Assert.Equal(-15, cam.position.z);
		OnGround(300);
		Engine.Frames(1);
		Assert.InRange(cam.position.x, 250, 307);
		Engine.Frames(5);
		Assert.Equal(Pos.x + 8, cam.position.x, 1);
		Assert.Equal(Pos.y + 4, cam.position.y, 1);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void JumpsTwiceAtMostAndLandingsMeasureTheGlide()
	{
		Go();
		// A short hop: one jump, landed soon after: under 4, no CONTACT.
		Press(KeyCode.X);
		Assert.Equal(PlayerCtrlNew.jmpSW.ONE, pc.jumpSw);
		Assert.True(rb.velocity.y > 15);
		Assert.True(anim.GetBool("JUMP"));
		rb.velocity = new Vector2(5, 1);
		Until(() => pc.jumpSw == PlayerCtrlNew.jmpSW.WAIT, 60);
		Engine.Frames(1);
		Assert.InRange(gs.FlyingDist, 0.5f, 4);
		Assert.False(anim.GetBool("CONTACT"));

		// A long glide: no second jump within 1 s, one after it, none after that.
		Vector2 from = Pos;
		Press(KeyCode.X);
		float vy = rb.velocity.y;
		Press(KeyCode.X);
		Assert.True(rb.velocity.y < vy);
		Assert.InRange(Until(() => pc.jumpSw == PlayerCtrlNew.jmpSW.TWO, 70), 50, 58);
		vy = rb.velocity.y;
		Press(KeyCode.X);
		Assert.Equal(PlayerCtrlNew.jmpSW.END, pc.jumpSw);
		Assert.True(rb.velocity.y > vy + 19);
		vy = rb.velocity.y;
		Press(KeyCode.X);
		Assert.Equal(PlayerCtrlNew.jmpSW.END, pc.jumpSw);
		Assert.True(rb.velocity.y < vy);
		Assert.True(pc.flyingFlg);

		rb.velocity = new Vector2(5, -25);
		Until(() => pc.jumpSw == PlayerCtrlNew.jmpSW.WAIT, 90);
		float glide = Vector2.Distance(from, Pos);
		Engine.Frames(1);
		Assert.False(pc.flyingFlg);
		Assert.InRange(gs.FlyingDist, glide - 0.5f, glide + 0.1f);
		Assert.True(gs.FlyingDist > 4);
		Assert.True(anim.GetBool("CONTACT"));
		Assert.False(anim.GetBool("JUMP"));

		// Landed: jumps again; a shorter glide leaves the longest in FlyingDist.
		float longest = gs.FlyingDist;
		Press(KeyCode.X);
		Assert.Equal(PlayerCtrlNew.jmpSW.ONE, pc.jumpSw);
		rb.velocity = new Vector2(5, 1);
		Until(() => pc.jumpSw == PlayerCtrlNew.jmpSW.WAIT, 60);
		Engine.Frames(1);
		Assert.True(pc.flyingDist < 4);
		Assert.Equal(longest, gs.FlyingDist);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheSecondJumpWaitsEvenWhenNoPhysicsStepFollowsThePress()
	{
		Go();
		// 60 frames a second, 50 steps: the presses fall at several points of the cycle, one with no step after it.
		for (int k = 0; k < 6; k++) {
			Engine.Frames(k);
			Press(KeyCode.X);
			Engine.Frames(10);
			Assert.Equal(PlayerCtrlNew.jmpSW.ONE, pc.jumpSw);
			rb.velocity = new Vector2(5, -25);
			Until(() => pc.jumpSw == PlayerCtrlNew.jmpSW.WAIT, 90);
		}
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DoubleTapWithinAThirdOfASecondBrakes()
	{
		Go();
		Engine.Frames(61);		// the start speed is held for the first second after GO
		TwoTaps(25);		// 0.42 s apart: two dash pushes
		Assert.Equal(30.4f, rb.velocity.x, 2);
		Assert.NotEqual(0, rb.angularVelocity);
		Engine.Frames(30);
		TwoTaps(5);			// 0.08 s apart: the two pushes, then a braking step (x 0.98) that stops the spin
		Assert.Equal(30.4f * 0.98f, rb.velocity.x, 2);
		Assert.Equal(0, rb.angularVelocity);
		Assert.Empty(Engine.Errors);
	}

	// Two Z taps `gap` frames apart, at speed 30 on flat ground, spinning at the second.
	void TwoTaps(int gap)
	{
		OnGround(20, 30);
		player.transform.eulerAngles = Vector3.zero;
		Press(KeyCode.Z);
		Engine.Frames(gap - 2);
		rb.angularVelocity = 50;
		Press(KeyCode.Z);
	}

	[Fact]
	public void UpsideDownOrBackwardsForThreeSecondsCostsALife()
	{
		Go();
		Engine.Frames(61);
		OnGround(37);
		Until(() => gs.ChkPt[0].Entry, 10);
		OnGround(45, 0);
		player.transform.eulerAngles = new Vector3(0, 0, 180);
		Engine.Frames(150);
		Assert.True(pc.PlayerRevFlg && pc.isRevFlg);
		Assert.Equal(3, gs.Life);
		Assert.InRange(Until(() => gs.Life == 2, 40), 25, 35);
		RestartsAt(new Vector2(Cp[0] + 1.5f, 1.4f));
		Assert.False(pc.PlayerRevFlg || pc.isRevFlg);

		// Backwards with the last life: game over, no restart.
		gs.Life = 1;
		rb.velocity = new Vector2(-3, 0);
		Engine.Frames(150);
		Assert.True(pc.isRevFlg);
		Assert.Equal(GameSystemController.State.PLAYING, gs.state);
		Assert.InRange(Until(() => gs.state == GameSystemController.State.GAMEOVER, 40), 25, 35);
		Assert.Equal(0, gs.Life);
		float x = Pos.x;
		Engine.Frames(40);
		Assert.True(Pos.x < x);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DeadZoneRestartsAtOnceAndTheWallAfterTwoSeconds()
	{
		Go();
		Put(100, -52);
		Until(() => gs.Life == 2, 2);
		RestartsAt(new Vector2(1.5f, 1.4f));

		var tri = player.GetComponent<triCheck>();
		OnGround(362);
		Until(() => tri.colFlg, 80);
		Engine.Frames(110);
		Assert.Equal(0, rb.velocity.x);
		Assert.InRange(Pos.x, 367.4f, 367.6f);
		Assert.Equal(2, gs.Life);
		Assert.InRange(Until(() => gs.Life == 1, 20), 5, 15);
		RestartsAt(new Vector2(1.5f, 1.4f));

		// Two terrain triggers overlapped at once still take 2 s.
		for (int i = 0; i < 2; i++) Host.Box(Host.Obj("terrain" + i, null, Pos.x + i, Pos.y), 200, 20, true).gameObject.tag = "terrainTag";
		Assert.InRange(Until(() => gs.Life == 0, 200), 118, 124);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void RestartsAtTheLastCheckpointPassed()
	{
		Go();
		for (int n = 0; n < 4; n++) {
			gs.Life = 3;
			int heard = Sounds("CHECKPOINT");
			OnGround(Cp[n] - 1, 0);
			Until(() => gs.ChkPt[n].Entry, 3);
			Assert.Equal(heard + 1, Sounds("CHECKPOINT"));
			Put(Cp[n] + 10, -55);
			RestartsAt(new Vector2(Cp[n] + 1.5f, Top(Cp[n]) + 1.4f));
		}
		Assert.Empty(Engine.Errors);
	}
}
