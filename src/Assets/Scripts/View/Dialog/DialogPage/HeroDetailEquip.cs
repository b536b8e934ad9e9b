/*
 * Equipment tab of the hero detail dialog, showing the equipped weapon and accessory through two
 * item views. DrawUI looks up both pieces by the equipped ids and wires each change button to open
 * an equipment change dialog that calls DrawUI back. While the tab is active, RefreshTab is
 * subscribed to the hero's data changes and redraws, then rebuilds the dialog layout.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroDetailEquip : HeroDetailTabBase
{
    [SerializeField]
    HeroDetailEquipItem weaponItem;
	[SerializeField]
	HeroDetailEquipItem accessoryItem;

    HirableHeroData hirableData;

	EquipmentData weapon;
	EquipmentData accessory;

    /// <summary>
    /// Cached equipped ids; RefreshValue uses them to reload item data without reading the hero
    /// again.
    /// </summary>
    int weaponId = 0;
    int accessoryId = 0;

    protected override void DrawUI(HirableHeroData hirableData)
    {
        if(hirableData == null)
        {
            return;
        }

        weaponId = hirableData.EquippedWeaponID.Value;
        accessoryId = hirableData.EquippedAccessoryID.Value;

        weapon = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetEquipmentDataByID(weaponId);
        accessory = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetEquipmentDataByID(accessoryId);

        weaponItem.UpdateData(weapon);
        accessoryItem.UpdateData(accessory);

		// ConnectClickEvent replaces earlier listeners, so redraws do not stack handlers, and the
		// lambda reads the weapon field at click time.
		weaponItem.ConnectClickEvent(() =>
		{
			UISoundController.Play(UISoundType.Button);
			Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataChangeEquipment(hirableData.Id, weapon, DrawUI));
		});

		accessoryItem.ConnectClickEvent(() =>
		{
			UISoundController.Play(UISoundType.Button);
			Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataChangeEquipment(hirableData.Id, accessory, DrawUI));
		});
    }

	protected override void OnActive(HirableHeroData data)
	{
		data.NotifyDataChanged += RefreshTab;
	}
	protected override void OnDeactive(HirableHeroData data)
	{
		data.NotifyDataChanged -= RefreshTab;
	}

	public void RefreshTab(HirableHeroData data)
	{
		DrawUI(data);
		Singleton.Normal<DialogManager>.Instance.RebuildAllLayout(Singleton.Normal<DialogManager>.Instance.InstantiatedDialogs[DialogType.HeroDetail]);
	}
	public void RefreshValue()
	{
        // An id of 0 skips reloading that slot.
        if(weaponId != 0)
        {
            weapon = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetEquipmentDataByID(weaponId);
            weaponItem.UpdateData(weapon);
        }

		if(accessoryId != 0)
        {
			accessory = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetEquipmentDataByID(accessoryId);
			accessoryItem.UpdateData(accessory);
		}
	}
}
