// Stand-in for the Unity engine (UnityEngine.UI): layout components keep their settings; no layout pass is run.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		public TextAnchor childAlignment { get; set; }
	}

	public class HorizontalLayoutGroup : LayoutGroup { }

	public class GridLayoutGroup : LayoutGroup { }

	public class LayoutElement : UIBehaviour
	{
		public float preferredWidth { get; set; } = -1;
	}

	public class ContentSizeFitter : UIBehaviour
	{
		public void SetLayoutHorizontal() { }
		public void SetLayoutVertical() { }
	}

	public static class LayoutRebuilder
	{
		/// <summary>
		/// Unity queues a layout rebuild here; this stub does nothing.
		/// </summary>
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}
}
