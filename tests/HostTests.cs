/*
 * Loads each of the seven scenes fresh after Engine.Reset and runs 600 frames, 10 s at 60 frames a
 * second, expecting the scene to stay loaded and no error logged. In sc1 the player must be
 * playing after 200 frames, run right on level ground, and, with Z held, reach checkpoint 0 within
 * 300 frames, logging its sound.
 */
using UnityEngine;
using Xunit;

public class HostTests : World
{
	[Fact]
	public void EverySceneStartsAndRunsTenSeconds()
	{
		Host.RegisterScenes();
		foreach (string scene in new[] { "TopMenu", "sc1", "sc2", "sc3", "sc4", "sc5", "scrand" }) {
			Engine.Reset();
			Engine.LoadScene(scene);
			Engine.Frames(600);
			Assert.Equal(scene, Application.loadedLevelName);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void PlayerRunsOnTheGroundAndPassesCheckpointZero()
	{
		Host.RegisterScenes();
		Engine.LoadScene("sc1");
		GameObject player = GameObject.Find("PlayerTop");
		var gs = GameObject.Find("GameSystemController").GetComponent<GameSystemController>();
		Engine.Frames(200);
		Assert.Equal(GameSystemController.State.PLAYING, gs.state);
		float x = player.transform.position.x, y = player.transform.position.y;
		Engine.Frames(60);
		Assert.True(player.transform.position.x > x + 3);
		// A y unchanged to two decimals means the player stays on flat ground.
		Assert.Equal(y, player.transform.position.y, 2);
		Assert.False(gs.ChkPt[0].Entry);
		Host.Run("down Z");
		Engine.Frames(300);
		Assert.True(gs.ChkPt[0].Entry);
		Assert.Contains("[sound] CHECKPOINT", output.ToString());
	}
}
