/*
 * Shows one equipment item without a toggle or callbacks. Start sets the fonts, and Init fills the
 * icon, grade and enchant texts from the given EquipmentData, which is dereferenced and so must
 * not be null.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventorySlotBase : MonoBehaviour
{
    public Image SlotItemIconImage;
    public Image SlotItemGradeImage;
    public Image SlotItemFrame;
    public Text SlotItemGradeText;
    public Text SlotItemEnchantText;

    public void Start()
    {
        // Grade text gets the string font, enchant text the number font.
        SlotItemGradeText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
        SlotItemEnchantText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
    }

    /// <summary>
    /// Centres the icon at native size as InventorySlot does; enchant level 2 shows "+2", 0 shows
    /// nothing.
    /// </summary>
    internal void Init(EquipmentData data)
    {
        SlotItemIconImage.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(data.tableData.IconResource);
        SlotItemIconImage.rectTransform.anchorMin = new UnityEngine.Vector2(0.5f, 0.5f);
        SlotItemIconImage.rectTransform.anchorMax = new UnityEngine.Vector2(0.5f, 0.5f);
        SlotItemIconImage.rectTransform.pivot = new UnityEngine.Vector2(0.5f, 0.5f);
        SlotItemIconImage.SetNativeSize();
        SlotItemGradeText.text = data.tableData.Grade.ToString();
        if (data.EnchantLevel > 0)
        {
            SlotItemEnchantText.text = "+" + data.EnchantLevel.ToString();
        }
        else
        {
            SlotItemEnchantText.text = string.Empty;
        }
    }
}
