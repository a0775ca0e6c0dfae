// Stand-in for the Unity engine (not available here): UI components keep their values; nothing is drawn.
namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }
	public class PointerEventData { }
	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
	public class Graphic : EventSystems.UIBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => (RectTransform)transform;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Slider : EventSystems.UIBehaviour
	{
		public float value;
	}

	public class InputField : EventSystems.UIBehaviour
	{
		public string text = "";
	}
}

// RankingController names this namespace; nothing in it is called.
namespace UnityEngine.SocialPlatforms { internal static class Unused { } }
