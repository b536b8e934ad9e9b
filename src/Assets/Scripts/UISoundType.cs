// UI sound effects (UISoundController.Play).
public enum UISoundType
{
	Button,
	Tab,
}
