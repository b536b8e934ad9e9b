/*
 * Fills a slot's icon, enchant label and grade label from values the caller passes in. There is
 * one entry point for heroes and one for equipment, and they differ only in how the icon is
 * scaled.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayHeroOrEquipment : MonoBehaviour {

    public Image SlotIconImage;
    public Image SlotGradeImage;
    public Text SlotGradeText;
    public Text SlotEnchantText;

    public void SetAppearenceForHeroData(Sprite image, int enchantedLevel, int gradeLevel)
    {
        SlotIconImage.sprite = image;
        // The size is reset to the sprite's own size before the threefold scale, so repeated calls
        // don't compound it; a 32x32 sprite ends at 96x96.
        SlotIconImage.SetNativeSize();
        ((RectTransform)SlotIconImage.transform).sizeDelta *= 3f;

        // A zero or negative enchant shows nothing, and 2 shows "+2".
        if (enchantedLevel > 0)
        {
            SlotEnchantText.text = string.Format("+{0}", enchantedLevel.ToString());
        }
        else
        {
            SlotEnchantText.text = string.Empty;
        }

        SlotGradeText.text = gradeLevel.ToString();
    }

    public void SetAppearenceForEquipmentData(Sprite image, int enchantedLevel, int gradeLevel)
    {
        SlotIconImage.sprite = image;
        // Equipment icons stay at native size, unlike hero icons.
        SlotIconImage.SetNativeSize();

        if (enchantedLevel > 0)
        {
            SlotEnchantText.text = string.Format("+{0}", enchantedLevel.ToString());
        }
        else
        {
            SlotEnchantText.text = string.Empty;
        }

        SlotGradeText.text = gradeLevel.ToString();
    }

}
