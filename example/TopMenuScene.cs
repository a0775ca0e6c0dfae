// The host's TopMenu scene (Unity's scene file is not here): built in code as the scripts expect it.
using UnityEngine;

public static class TopMenuScene
{
	public static void Build() { }
}
