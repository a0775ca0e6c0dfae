using UnityEngine;

/// <summary>
/// Log written in a development build only.
/// </summary>
public static class MyDebug {

	public static void Log (object o) {
		if (Debug.isDebugBuild) Debug.Log (o);
	}
}
