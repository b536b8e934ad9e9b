// Stand-in for TextMeshPro (TMPro): src names the namespace in a using only (UiTalentListItem, LeadHeroData, EventService)
// and calls none of its types, so this placeholder is all there is: a text component with nothing of its own (.text is Text's).
namespace TMPro
{
	/// <summary>Placeholder: named by a using only.</summary>
	public class TextMeshProUGUI : UnityEngine.UI.Text
	{
	}
}
