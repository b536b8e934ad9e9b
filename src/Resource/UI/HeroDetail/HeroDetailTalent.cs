/*
 * Shows a hero's talent groups in a scroll list, one row per group from the CSV data for the
 * hero's category.
 */
using UnityEngine;

public class HeroDetailTalent : HeroDetailTabBase
{
	[SerializeField]
	private UIScrollRect _scroll;

	private void Reset()
	{
		_scroll = GetComponent<UIScrollRect>();
	}

	private void Start()
	{
		if (_scroll == null)
		{
			_scroll = GetComponent<UIScrollRect>();
		}
	}

	protected override void DrawUI(HirableHeroData heroData)
	{
		var groups = Singleton.Normal<CSVData>.Instance.GetSortedTalentDatasByGroup(heroData.TableData.CharacterCategory);
		// Missing group data gives an empty list. Each row receives the hero, the hero's enchant
		// level and its own row index.
		var itemCount = groups == null ? 0 : groups.Keys.Count;
		_scroll.Init(itemCount);

		_scroll.SetObject = (go, childIdx, dataIdx) =>
		{
			var talentItem	=	go.GetComponent<UiTalentListItem>();
			talentItem.Init(new UiTalentListItemData(heroData, heroData == null ? 0 : heroData.EnchantLevel, dataIdx));
		};

		_scroll.Refresh();
	}
}
