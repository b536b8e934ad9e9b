// Stand-in for the Spine runtime's Skeleton and SkeletonData (Spine.Skeleton, Spine.SkeletonData): the pose's tint and its
// data; nothing is drawn, so only the alpha that the code sets and reads back is kept.
using UnityEngine;

namespace Spine
{
	public class Skeleton
	{
		/// <summary>
		/// Keeps the data only, while Spine's constructor also builds the bones and slots from it.
		/// </summary>
		internal Skeleton(SkeletonData data)
		{
			Data = data;
		}

		public SkeletonData Data { get; private set; }

		/// <summary>The skeleton's alpha.</summary>
		public float A { get; set; } = 1f;

		/// <summary>Tints the skeleton (Spine.Unity's SetColor): the alpha is kept, the rest is not drawn.</summary>
		public void SetColor(Color color)
		{
			A = color.a;
		}
	}

	public class SkeletonData
	{
		/// <summary>Puts a Unity sprite in the named slot of the skin (Spine.Unity.Modules' AddUnitySprite): nothing is drawn, so nothing is kept.</summary>
		public void AddUnitySprite(string slotName, Sprite sprite, string skinName, string shaderName)
		{
		}
	}
}
