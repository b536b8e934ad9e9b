/*
 * Shows one equipment item in an inventory grid cell and gives its toggle one of two roles. In the
 * selection role, turning the toggle on or off passes Equipment to the EquippedTrue or
 * EquipppedFalse callback. In the lock role, turning it on offers to buy more inventory slots for
 * gems. initialize must run after Equipment is assigned: it either blanks the cell or fills its
 * icon, frame and texts. A confirmed purchase goes to the server, and the success handler writes
 * the returned slot and gem counts into PlayerData before invoking OnClickCallBack.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InventorySlot : MonoBehaviour
{
    public Image SlotItemIconImage;
    public Toggle SlotToggleButton;
    public Image SlotItemGradeImage;
    public Image SlotItemFrame;
    public Text SlotItemGradeText;
    public Text SlotItemEnchantText;
    public GameObject LockImage;
    public Action<EquipmentData> EquippedTrue;
    public Action<EquipmentData> EquipppedFalse;
    public Action OnClickCallBack;
    /// <summary>
    /// When false, tapping a locked slot only resets the toggle and offers no purchase;
    /// SetButtonAsEquipmentSell sets it and SetButtonAsInventoryUnlocked restores it to true.
    /// </summary>
    bool isInteractableWhenLockedOnController = true;
    public EquipmentData Equipment { get; set; }


    /// <summary>
    /// Reads Equipment each time, so call it again whenever Equipment changes.
    /// </summary>
    public void initialize()
    {
        SlotItemGradeText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
        SlotItemEnchantText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();

        if (LockImage != null)
            LockImage.SetActive(false);

        // The frame path is built from the grade, e.g. grade 3 gives "item_rank/item_rank3"; with
        // no Equipment the frame keeps whatever sprite it had.
        if (Equipment != null)
            SlotItemFrame.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("item_rank/item_rank{0}",Equipment.tableData.Grade));

        // Setting isOn through the property fires onValueChanged with false, so any attached
        // listener runs here.
        if (SlotToggleButton != null && SlotToggleButton.isOn)
            SlotToggleButton.isOn = false;

        if (Equipment == null)
        {
            // A fully transparent colour hides the old sprite without deactivating the icon
            // object.
            SlotItemIconImage.color = new Color(0, 0, 0, 0);
            SlotItemGradeImage.gameObject.SetActive(false);
            SlotItemGradeText.text = string.Empty;
            SlotItemEnchantText.text = string.Empty;
            if (SlotToggleButton != null)
            {
                SlotToggleButton.isOn = false;
                SlotToggleButton.interactable = false;
            }
        }
        else
        {
            SlotItemGradeImage.gameObject.SetActive(true);
            SlotItemIconImage.color = Color.white;
            SlotItemIconImage.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(Equipment.tableData.IconResource);
            // Centring anchors and pivot before SetNativeSize keeps the icon centred at its
            // sprite's pixel size, whatever the prefab's anchoring.
            SlotItemIconImage.rectTransform.anchorMin = new UnityEngine.Vector2(0.5f, 0.5f);
            SlotItemIconImage.rectTransform.anchorMax = new UnityEngine.Vector2(0.5f, 0.5f);
            SlotItemIconImage.rectTransform.pivot = new UnityEngine.Vector2(0.5f, 0.5f);
            SlotItemIconImage.SetNativeSize();
            SlotItemGradeText.text = Equipment.tableData.Grade.ToString();
            // Levels of 0 or below show nothing; level 5 shows "+5".
            if (Equipment.EnchantLevel > 0)
            {
                SlotItemEnchantText.text = "+" + Equipment.EnchantLevel.ToString();
            }
            else
            {
                SlotItemEnchantText.text = string.Empty;
            }

            if (SlotToggleButton != null)
                SlotToggleButton.interactable = true;
        }
    }


    /// <summary>
    /// Replaces every toggle listener, so lock-slot handling from SetButtonAsInventoryLock stops.
    /// </summary>
    public void SetButtonAsEquipmentSell(Action<EquipmentData> equippedSlotTrue, Action<EquipmentData> equippedSlotFalse,bool isInventoryUnlockable = true)
    {
        EquippedTrue = equippedSlotTrue;
        EquipppedFalse = equippedSlotFalse;
        SlotToggleButton.onValueChanged.RemoveAllListeners();
        SlotToggleButton.onValueChanged.AddListener(SetListener);
        isInteractableWhenLockedOnController = isInventoryUnlockable;
    }

    /// <summary>
    /// bo is the new toggle state; both callbacks receive the current Equipment.
    /// </summary>
    public void SetListener(bool bo)
    {
        if (bo == true)
        {
            EquippedTrue.Invoke(Equipment);
        }
        else
        {
            EquipppedFalse.Invoke(Equipment);
        }
    }

    /// <summary>
    /// A null callback keeps the previously stored OnClickCallBack; forces the toggle interactable
    /// even if initialize disabled it for an empty slot.
    /// </summary>
    public void SetButtonAsInventoryLock(Action onClickCallBack)
    {

        SlotToggleButton.onValueChanged.RemoveAllListeners();
        SlotToggleButton.onValueChanged.AddListener(SetListenerAsLockSlot);
        SlotToggleButton.interactable = true;
        if (onClickCallBack != null)
        {
            OnClickCallBack = onClickCallBack;
        }
        if (LockImage != null)
            LockImage.SetActive(true);
    }

    /// <summary>
    /// Leaves toggle listeners untouched; only hides the lock image and reopens the purchase gate.
    /// </summary>
    public void SetButtonAsInventoryUnlocked(Action onClickCallBack)
    {
        isInteractableWhenLockedOnController = true;
        if (onClickCallBack != null)
        {
            OnClickCallBack = onClickCallBack;
        }
        if (LockImage != null)
            LockImage.SetActive(false);
    }


    /// <summary>
    /// Resetting isOn to false re-enters this method with false, which returns at the top, so the
    /// slot never stays selected.
    /// </summary>
    public void SetListenerAsLockSlot(bool bo)
    {
        if (bo == false)
        {
            return;
        }
        SlotToggleButton.isOn = false;
        if (isInteractableWhenLockedOnController == false)
        {
            return;
        }

        // Integer division makes the cost rise one base step per six slots: 18 slots gives base +
        // base × (3 - 2) = 2 × base, 12 or 17 slots give base.
        int cost = ConstantValue.IncreaseUsableInventorySlotCost + ConstantValue.IncreaseUsableInventorySlotCost * (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.UsableInventorySlotCount / 6 - 2);

        DialogDataConfirmCost dialog = new DialogDataConfirmCost(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("increase_inventory_slot_title", string.Empty),
            Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("increase_inventory_slot_desc", string.Empty), COST_TYPE.GEM, cost,
            () =>
            {
                //YES
                SlotToggleButton.onValueChanged.RemoveAllListeners();
                // Listeners were removed just above; only the not-enough-gems branch re-adds the
                // lock listener.
                if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gem >= cost)
                {
                    // The toggle stays disabled until the success or failure handler re-enables
                    // it.
                    APIHelper.IncreaseInventorySlotCount(cost, OnSuccessIncreaseUsableInventorySlotCount, OnFailedIncreaseUsableInventorySlotCount);
                    SlotToggleButton.interactable = false;
                }
                else
                {
                    DialogDataAlert alert = new DialogDataAlert(string.Empty, Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("shop_not_enough_gem", string.Empty), null);
                    Singleton.Normal<DialogManager>.Instance.PushFirst(alert);
                    SlotToggleButton.onValueChanged.AddListener(SetListenerAsLockSlot);
                    SlotToggleButton.interactable = true;
                }

            },
            null
            );
        Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
    }

    /// <summary>
    /// The response must carry numeric "inventory_slot" and "gem"; they replace the player's values
    /// rather than adding to them.
    /// </summary>
    public void OnSuccessIncreaseUsableInventorySlotCount(Boomlagoon.JSON.JSONObject json)
    {
        SlotToggleButton.interactable = true;
        int count = (int)json["inventory_slot"].Number;
        int gem = (int)json["gem"].Number;
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetUsableInventorySlotCount(count);
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGem(gem);
        OnClickCallBack.Invoke();
    }

    /// <summary>
    /// Leaves gem and slot counts and the toggle listeners as they were.
    /// </summary>
    public void OnFailedIncreaseUsableInventorySlotCount(Boomlagoon.JSON.JSONObject json)
    {
        SlotToggleButton.interactable = true;
    }
}
