using UnityEngine;

/// <summary>Named colours of the game.</summary>
public static class ColorPallete
{
	/// <summary>Fire brick (#B22222): the flash of a character taking damage.</summary>
	public static readonly Color FireBrickRed = new Color32(178, 34, 34, 255);
}
