/*
 * Checks that a toggle color controller exposes a toggle and a child image, and that the image
 * takes the enabled or disabled color one frame after the toggle changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class UIComponentTests
	{
		[Fact]
		public void ToggleColorFollowsTheToggleFrameByFrame()
		{
			Boot.Start();
			var controller = new GameObject("Tab").AddComponent<UIToggleColorController>();
			controller.EnabledColor = Color.green;
			controller.DisabledColor = Color.gray;
			Assert.Equal("TargetToggle", controller.TargetToggle.name);
			Assert.Same(controller.transform, controller.TargetImage.transform.parent);

			Boot.Frames(1);
			Assert.Equal(Color.gray, controller.TargetImage.color);

			controller.TargetToggle.isOn = true;
			// Setting isOn alone leaves the color unchanged; the new color only shows after a
			// frame runs.
			Assert.Equal(Color.gray, controller.TargetImage.color);
			Boot.Frames(1);
			Assert.Equal(Color.green, controller.TargetImage.color);

			controller.TargetToggle.isOn = false;
			Boot.Frames(1);
			Assert.Equal(Color.gray, controller.TargetImage.color);
		}
	}
}
