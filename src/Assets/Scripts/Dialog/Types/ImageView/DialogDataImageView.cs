using UnityEngine;

// A picture shown over the game (the rebirth reward notice) until the player closes it.
public class DialogDataImageView : DialogData
{
	public Sprite Image { get; private set; }

	public DialogDataImageView(Sprite image) : base(DialogType.ImageView)
	{
		Image = image;
	}
}
