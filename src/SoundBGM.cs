/// <summary>
/// Tunes for SoundManager.PlayBGM; each value indexes SoundManager.bgmClips.
/// </summary>
public static class SoundBGM {
	public enum BGM {
		bgm_GamePlay
	}
}
