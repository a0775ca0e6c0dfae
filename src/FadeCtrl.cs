using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen fade image: fadeOut takes fadealpha up to 1 (opaque), fadeIn down to 0 (clear),
/// each over FADE_TIME; the image's alpha follows.
/// </summary>
public class FadeCtrl : MonoBehaviour {

	private const float FADE_TIME = 0.5f;
	public float fadealpha;
	private float target;
	private Image image;

	private void Start () {
		image = GetComponent<Image> ();
	}

	private void Update () {
		fadealpha = Mathf.MoveTowards (fadealpha, target, Time.deltaTime / FADE_TIME);
		Color col = image.color;
		col.a = fadealpha;
		image.color = col;
	}

	public void fadeOut () {
		target = 1f;
	}

	public void fadeIn () {
		target = 0f;
	}
}
