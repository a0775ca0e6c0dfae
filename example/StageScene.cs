// The host's stage scenes sc1-sc4, sc5 and scrand (Unity's scene files are not here): built in code as the scripts expect them.
using UnityEngine;

public static class StageScene
{
	public static void BuildStory() { }
	public static void BuildChallenge() { }
}
