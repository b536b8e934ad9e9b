/*
 * A hero slot whose click asks the server for that hero's weapon and accessory and shows them in a
 * dialog. On failure it shows an alert with the server's message.
 */
using UnityEngine;

using Boomlagoon.JSON;

public class HeroSlot_EquipmentsWatchable : HeroSlot
{
    private void Start()
    {
        // Forwards to the base Start so the number fonts are still set.
        base.Start();
    }

    void OnEnable()
    {
        // Re-enables the optional button each time the slot is activated.
        var button = GetComponent<UnityEngine.UI.Button>();
        if (button)
        {
            button.interactable = true;
        }
    }

    public override void CopyData(HeroSlot hero)
    {
        base.CopyData(hero);
    }

    public void OnClickCallDialogEquipmentsOfHero()
    {
        APIHelper.ShowOpponentHeroEquipmentInfo(HeroID, EquipmentShowSuccess, EquipmentShowFail);
    }

    void EquipmentShowSuccess(JSONObject result)
    {
        // The weapon and accessory objects are read from the response's result object.
        JSONObject equipmentOfHero = result.GetObject("result");

        EquipmentData weaponData = new EquipmentData(equipmentOfHero["weapon"].Obj);
        EquipmentData accessoryData = new EquipmentData(equipmentOfHero["accessory"].Obj);

        DialogDataEquipmentsOfHero diagData = new DialogDataEquipmentsOfHero(weaponData, accessoryData);
        Singleton.Normal<DialogManager>.Instance.PushFirst(diagData);
    }

    void EquipmentShowFail(JSONObject result)
    {
        // The failure alert shows the message string from the response.
        DialogDataAlert diagData = new DialogDataAlert("Fail", result.GetString( "message"), null);
        Singleton.Normal<DialogManager>.Instance.PushFirst(diagData);
    }
}
