// Stand-in for Spine's Unity module SpriteAttacher (Spine.Unity.Modules.SpriteAttacher): a component that puts a Unity sprite
// in a slot of the skeleton; nothing is drawn, so Attach changes nothing.
using UnityEngine;

namespace Spine.Unity.Modules
{
	public class SpriteAttacher : MonoBehaviour
	{
		public Sprite sprite;

		/// <summary>The shader name handed to SkeletonData.AddUnitySprite.</summary>
		public string Shader = "Spine/Skeleton";

		public void Attach()
		{
		}
	}
}
