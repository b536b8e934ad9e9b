/// <summary>
/// Dialog data that tags a request as DialogType.OverlayTutorial and holds which tutorial to show;
/// the overlay tutorial controller uses TutorialType's integer value as an index into its prefab
/// array, so the enum order must match that array.
/// </summary>
public class DialogDataOverlayTutorial : DialogData
{
	public DialogDataOverlayTutorial(DialogDataOverlayTutorial.OVERLAY_TUTORIAL_TYPE type) : base(DialogType.OverlayTutorial)
	{
		this.TutorialType = type;
	}

	public DialogDataOverlayTutorial.OVERLAY_TUTORIAL_TYPE TutorialType { get; private set; }

	public enum OVERLAY_TUTORIAL_TYPE
	{
		QUEST,
		PARTY,
		HERO_DETAIL,
		LIGHTINING,
		EQUIPMENT,
		ENCHANT_EQUIP,
		COMPOSE_EQUIP,
		DISMANTLE,
		NUM
	}
}
