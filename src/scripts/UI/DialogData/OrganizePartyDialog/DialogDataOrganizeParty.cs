/*
 * Carries the settings for one party organizing dialog. Title and description are localized when
 * the data is built, the hero ID lists are stored as given, and the success callback receives the
 * confirmed IDs.
 */
using System;
using System.Collections.Generic;

public class DialogDataOrganizeParty : DialogData
{
    public DialogDataOrganizeParty(
        string titleKey,
        string descKey,
        bool mustFillUp,
        int organizableHeroCount,
        List<int> deployableHeroes,
        List<int> alreadyPickedHeroes,
        Action<List<int>> organizePartySuccess,
        Action<HeroSlotBetter, int> decorateSlot = null,
        Comparison<HirableHeroData> sortOption = null) : base(DialogType.OrganizeParty)
    {
        Title = titleKey.ToLocalized();
        Desc = descKey.ToLocalized();
        HaveToFillUp = mustFillUp;
        OrganizableHeroCount = organizableHeroCount;
        // Lists are stored by reference, so the selector works on the caller's own list objects.
        AlreadySelectedHeroes = alreadyPickedHeroes;
        DeployableHeroes = deployableHeroes;
        DoSlotTreatment = decorateSlot;
        ConfirmPartyMember = organizePartySuccess;
        Comparer = sortOption ?? HirableHeroData.Comparer;
    }
	public string Title { get; private set; }
    public string Desc { get; private set; }
    public int OrganizableHeroCount { get; private set; }
    public List<int> AlreadySelectedHeroes { get; private set; }
    public List<int> DeployableHeroes { get; private set; }
    public bool HaveToFillUp { get; private set; }
    public Action<List<int>> ConfirmPartyMember { get; private set; }
    public Action<HeroSlotBetter, int> DoSlotTreatment { get; private set; }
    public Comparison<HirableHeroData> Comparer { get; private set; }
}
