/*
 * Build puts the data's sprite at its native size, the close button pops the ImageView dialog
 * through DialogManager, and OnClose clears the image.
 */
using UnityEngine.UI;

// Shows a DialogDataImageView's picture at its own size; the close button closes it.
public class DialogControllerImageView : DialogController
{
	public Image ViewImage;
	public Button CloseButton;

	protected override void Awake()
	{
		base.Awake();
		CloseButton.onClick.AddListener(OnClickCloseButton);
	}

	public override void Build(DialogData data)
	{
		// Data of any other type is ignored, leaving the picture as it was.
		if (!(data is DialogDataImageView))
		{
			return;
		}

		ViewImage.sprite = (data as DialogDataImageView).Image;
		ViewImage.SetNativeSize();
	}

	public void OnClickCloseButton()
	{
		UISoundController.Play(UISoundType.Button);
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ImageView);
	}

	public override void OnClose()
	{
		base.OnClose();
		// The closed dialog keeps no reference to the last picture.
		ViewImage.sprite = null;
	}
}
