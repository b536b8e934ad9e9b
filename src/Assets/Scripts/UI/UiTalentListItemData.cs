using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Data for one talent row: its enchant threshold group, that group's talents with server state
/// applied, and the display mode.
/// </summary>
public class UiTalentListItemData
{
    public enum MODE
    {
        NONE,
        ACTIVATED,
        ADD,
        LOCKED,
    }

    public UiTalentListItemData(HirableHeroData hirableData, int enchantLevel, int currentIdx)
    {
        this.HirableData = hirableData;

        var sortedEnchantValues = Singleton.Normal<CSVData>.Instance.GetSortedTalentDatasByGroup(HirableData.TableData.CharacterCategory);
        // currentIdx picks a threshold from the keys in the order the group lookup returns them.
        // An index out of range throws ArgumentOutOfRangeException.
        this.CurrentThreshold = new List<int>(sortedEnchantValues.Keys)[currentIdx];
        var datasInCurrentEnchant = sortedEnchantValues[this.CurrentThreshold];
        this.TalentDatasInCurrentEnchant = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData
            .GetServerDataSwapedTalents(datasInCurrentEnchant);

        // A selected talent takes priority over the threshold check. The row shows ACTIVATED even
        // when enchantLevel is below CurrentThreshold.
        if (this.TalentDatasInCurrentEnchant.FirstOrDefault(elem => elem.IsSelected) != null)
        {
            // 장착된 특성이 있는 경우 MODE는 ACTIVATED
            this.ItemMode = MODE.ACTIVATED;
        }
        else if (enchantLevel >= this.CurrentThreshold)
        {
            // 장착된 특성은 없으나, 강화도가 특정 값을 넘은 경우 MODE는 ADD
            this.ItemMode = MODE.ADD;
        }
        else
        {
            // 선택한 특성 없고 강화도 충족 못시킨 경우, 잠김 모드
            this.ItemMode = MODE.LOCKED;
        }
    }

    public List<TalentData> TalentDatasInCurrentEnchant { get; private set; }
    public int CurrentThreshold { get; private set; }
    public MODE ItemMode { get; private set; }
    public HirableHeroData HirableData { get; private set; }

    public TalentData CurrentSelectedTalent
    {
        // This returns null when nothing is selected, and it is recomputed on every access.
        get { return TalentDatasInCurrentEnchant.FirstOrDefault(elem => elem.IsSelected); }
    }

    bool IsSelectedTalent(List<TalentData> allPurchasedTalent, List<int> allOnTargetEnchant)
    {
        // 선택된 특성 한 개를 가져온다
        TalentData selectedTalent
            = allPurchasedTalent.FirstOrDefault(elem => elem.IsSelected == true);

        // 선택된 특성이 null이라면 명시적으로 false
        if (selectedTalent == null)
        { return false; }

        // 구입한 특성들 중, 현재 검사중인 영역의 특성이 선택된 특성인지 검사
        for (int i = 0; i < allOnTargetEnchant.Count; ++i)
        {
            if (allPurchasedTalent[i].Id == selectedTalent.Id)
            { return true; }
        }

        return false;
    }

}
