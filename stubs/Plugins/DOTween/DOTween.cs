// Stand-in for DOTween (DG.Tweening): src names the namespace in a using only (UiTalentListItem) and calls none of its types,
// so this empty placeholder is all there is: no tween is ever made, and nothing here drives one.
namespace DG.Tweening
{
	/// <summary>Placeholder: named by a using only.</summary>
	public static class DOTween
	{
	}
}
