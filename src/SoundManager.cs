using UnityEngine;

/// <summary>
/// The one sound player (made on first use when the scene has none, kept across scene loads),
/// which also answers the app version and the chosen course.
/// </summary>
public class SoundManager : MonoBehaviour {

	public AudioClip[] seClips;		// by SOUNDNUMBER
	public AudioClip[] bgmClips;	// by SoundBGM.BGM
	public string appVersion = "1.0.0";

	private static SoundManager instance;
	private AudioSource bgmSource;
	private AudioSource seSource;

	public static SoundManager Instance {
		get {
			if (instance == null) {
				GameObject obj = GameObject.Find ("SoundManager");
				if (obj != null) instance = obj.GetComponent<SoundManager> ();
				if (instance == null) instance = new GameObject ("SoundManager").AddComponent<SoundManager> ();
				DontDestroyOnLoad (instance.gameObject);
			}
			return instance;
		}
	}

	// Starts the tune, looping.
	public void PlayBGM (SoundBGM.BGM bgm) {
		AudioClip clip = GetClip (bgmClips, (int)bgm, "BGM " + bgm);
		if (clip == null) return;
		if (bgmSource == null) {
			bgmSource = gameObject.AddComponent<AudioSource> ();
			bgmSource.loop = true;
		}
		bgmSource.clip = clip;
		bgmSource.Play ();
	}

	// Plays the cue once.
	public void PlaySE (SOUNDNUMBER se) {
		AudioClip clip = GetClip (seClips, (int)se, "SE " + se);
		if (clip == null) return;
		if (seSource == null) seSource = gameObject.AddComponent<AudioSource> ();
		seSource.PlayOneShot (clip);
	}

	// A cue with no clip from the scene is only logged.
	private AudioClip GetClip (AudioClip[] clips, int n, string cue) {
		if (clips != null && n < clips.Length && clips [n] != null) return clips [n];
		Debug.Log (cue);
		return null;
	}

	// "x.y.z"
	public string AppVersionGet () {
		return appVersion;
	}

	// The course LoadURL stored in "stg_type".
	public int StageSelGet () {
		return int.Parse (PlayerPrefs.GetString ("stg_type", "1"));
	}
}
