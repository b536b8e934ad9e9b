/*
 * Data for the talent dialogs. The add dialog carries a hero and the talents to enchant. The
 * change dialog carries a hero, the current talent and the talents to choose from.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogDataTalentAdd : DialogData
{
    public HirableHeroData HeroData { get; private set; }
    public List<TalentData> TargetEnchantTalents { get; private set; }

    public DialogDataTalentAdd(HirableHeroData HeroData, List<TalentData> talents) : base(DialogType.TalentAdd)
    {
        this.HeroData = HeroData;
        TargetEnchantTalents = talents;
    }
}

public class DialogDataTalentChange : DialogData
{
    public HirableHeroData heroData { get; private set; }
    public TalentData CurrentTalent { get; private set; }
    public List<TalentData> Talents { get; private set; }

    public DialogDataTalentChange(HirableHeroData heroData ,TalentData currentTalent, List<TalentData> data) : base(DialogType.TalentChange)
    {
        this.heroData = heroData;
        CurrentTalent = currentTalent;
        Talents = data;
    }
}
