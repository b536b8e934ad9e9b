// Stand-in for the Unity engine (UnityEngine.UI): the graphics keep the state the code sets and reads back; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		public bool raycastTarget { get; set; } = true;
		/// <summary>
		/// Adds a RectTransform when the transform is not one; Unity's Graphic only looks the
		/// component up and never adds it.
		/// </summary>
		public RectTransform rectTransform { get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); } }

		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		string _text = "";

		public virtual string text { get { return _text; } set { _text = value ?? ""; } }
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; }
	}

	public class Image : MaskableGraphic
	{
		float _fillAmount = 1f;

		public Sprite sprite { get; set; }
		public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }

		public override void SetNativeSize()
		{
			// Uses the sprite's rect size as is, whereas Unity's Image divides it by
			// pixelsPerUnit, sets anchorMax to anchorMin and marks the graphic dirty.
			if (sprite != null) rectTransform.sizeDelta = sprite.rect.size;
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}
}

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	/// <summary>
	/// Has no members here, unlike Unity's Canvas with its render mode, sorting and scaling
	/// settings.
	/// </summary>
	public sealed class Canvas : Behaviour { }
}
