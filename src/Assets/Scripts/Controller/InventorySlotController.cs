/*
 * Drives an equipment inventory panel: it fills child slot components with the player's equipment,
 * shows the chosen item in a separate selection slot with its enchant cost, and sends enchant
 * requests. Start caches the child slots, puts equipment into usable slots in list order and turns
 * the rest into lock buttons. ResetInventory repeats that fill on each inventory-changed
 * notification and on each re-enable. Slot toggles call ChangeCurrentSelection and
 * ClearCurrentSelection, and a successful enchant updates the item and rune stones and then calls
 * Refresh. Quick repeated enchant clicks or a drag on the enchant button reveal the ten and
 * hundred buttons, and one-second countdown coroutines later hide them again.
 */
#region

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class InventorySlotController : MonoBehaviour
{
    /// <summary>
    /// True while the ten and hundred enchant buttons are shown. OnOpenAdvancedEnchantButtons sets
    /// it and OnCloseAdvancedUpgradeButtons clears it.
    /// </summary>
    private bool _advencedUpgradeButtonsOpen;

    /// <summary>
    /// Enchant clicks counted inside the reset window. Once the count goes above 2 (the third quick
    /// click), the advanced buttons open.
    /// </summary>
    private int _clickCount;
    /// <summary>
    /// Seconds left before _clickCount drops back to zero. Every click sets it back to 2, so steady
    /// clicking keeps the window open.
    /// </summary>
    private float _clickResetTimer = 2f;
    /// <summary>
    /// Seconds left before the advanced buttons hide. A click while they are open sets it back to
    /// 5.
    /// </summary>
    private float _advancedUpgradeButtonsActivateTimer = 5f;

    /// <summary>
    /// Skips the first OnEnable, which Unity runs before Start, so the reset in OnEnable only
    /// happens on later re-enables, after Start has filled the slots.
    /// </summary>
    private bool _initBlocker = true;

    /// <summary>
    /// ID of the item last cleared from the selection slot, or -1 when there is none.
    /// ChangeCurrentSelection keeps the advanced buttons open when that same item is picked again.
    /// </summary>
    private int _pastSelectionID = -1;

    [SerializeField] private InventorySlot[] _inventory;
    /// <summary>
    /// Separate slot that mirrors the selected item. A null Equipment here means nothing is
    /// selected, and most methods below check for that.
    /// </summary>
    [SerializeField] private InventorySlot _currentSelection;

    [SerializeField] private Text _equipmentName;
    [SerializeField] private Text _equipmentOption;
    [SerializeField] private Text _equipmentEnchantLevel;
    [SerializeField] private Text _enchantCost;
    [SerializeField] private Text _enchantCostTen;
    [SerializeField] private Text _enchantCostHundred;
    [SerializeField] private Text _equipmentAdditionalOptionHead;
    [SerializeField] private Text _equipmentAdditionalOption;
    [SerializeField] private Button _equipmentEnchantButton;
    [SerializeField] private Button _equipmentEnchantTenButton;
    [SerializeField] private Button _equipmentEnchantHundredButton;
    [SerializeField] private GameObject _equipmentEnchantButtonParent;
    [SerializeField] private Text _equipmentSellButtonText;

    private void Start()
    {
        var font = LanguageManager.Instance.GetUIStringFont();
        _equipmentName.font = font;
        _equipmentOption.font = font;
        _equipmentEnchantLevel.font = font;
        _equipmentAdditionalOptionHead.font = font;
        _equipmentAdditionalOption.font = font;
        _equipmentSellButtonText.font = font;

        _enchantCost.font = LanguageManager.Instance.GetUINumberFont();

        var otherInvenItems = MainGameManager.Instance.PlayerData.GetAllEquipment();
        _equipmentSellButtonText.text = LanguageManager.Instance.ConvertStringInLanguage("title_equipment_sell");
        // The serialized array is replaced with the child InventorySlot components, in
        // GetComponentsInChildren order.
        _inventory = new InventorySlot[GetComponentsInChildren<InventorySlot>().Length];
        for (var i = 0; i < _inventory.Length; i++)
        {
            _inventory[i] = GetComponentsInChildren<InventorySlot>()[i];
            // Every slot first gets the select and clear callbacks. Slots past the usable count
            // are rebound as lock buttons below.
            _inventory[i].SetButtonAsEquipmentSell(ChangeCurrentSelection, ClearCurrentSelection);
        }

        // Slot i shows equipment i only when i is below UsableInventorySlotCount. For example,
        // with 5 usable slots and 3 items, slots 3 and 4 are empty but usable, and slot 5 onward
        // is locked.
        for (var i = 0; i < _inventory.Length; i++)
            if (i < MainGameManager.Instance.PlayerData.UsableInventorySlotCount)
            {
                if (i < otherInvenItems.Count)
                    _inventory[i].Equipment = otherInvenItems[i];
                else
                    _inventory[i].Equipment = null;
                _inventory[i].initialize();
            }
            else
            {
                _inventory[i].Equipment = null;
                _inventory[i].initialize();
                // A locked slot calls Refresh when its lock button is used.
                _inventory[i].SetButtonAsInventoryLock(Refresh);
            }

        _currentSelection.gameObject.SetActive(false);
        _currentSelection.Equipment = null;
        _currentSelection.initialize();

        _equipmentAdditionalOptionHead.gameObject.SetActive(false);
        _equipmentEnchantButtonParent.SetActive(false);

        // A drag on the single enchant button opens the ten and hundred buttons at once, without
        // waiting for the click count.
        _equipmentEnchantButton.GetComponent<UIDragOnController>().OnDragAction = OnOpenAdvancedEnchantButtons;
        _equipmentEnchantButton.gameObject.SetActive(true);
        _equipmentEnchantTenButton.gameObject.SetActive(false);
        _equipmentEnchantHundredButton.gameObject.SetActive(false);

        // Reloads the slots whenever an inventory-changed notification is posted.
        NotificationCenter.Instance.Observe(NotificationCenter.Subject.InventoryChanged, ResetInventory);
    }

    private void OnEnable()
    {
        if(_initBlocker){
            _initBlocker = false;
            return;
        }

        // On every re-show, the slots are reloaded and the selection, labels and additional-option
        // heading are cleared and hidden.
        ResetInventory();

        _currentSelection.Equipment = null;
        _currentSelection.gameObject.SetActive(false);
        _currentSelection.initialize();
        _equipmentName.text = string.Empty;
        _equipmentName.text = string.Empty;
        _equipmentOption.text = string.Empty;
        _equipmentEnchantLevel.text = string.Empty;
        _enchantCost.text = string.Empty;
        _equipmentAdditionalOptionHead.text = LanguageManager.Instance.ConvertStringInLanguage("additional_option_title");
        _equipmentAdditionalOption.text = string.Empty;
        _equipmentAdditionalOptionHead.gameObject.SetActive(false);

        // This also stops the countdown coroutines and resets the click counters.
        OnCloseAdvancedUpgradeButtons();
    }

    /// <summary>
    /// Uses the same fill as Start but does not rebind the callbacks of usable slots. It hides the
    /// enchant group but leaves _currentSelection untouched.
    /// </summary>
    public void ResetInventory()
    {
        var otherInvenItems = MainGameManager.Instance.PlayerData.GetAllEquipment();
        for (var i = 0; i < _inventory.Length; i++)
            if (i < MainGameManager.Instance.PlayerData.UsableInventorySlotCount)
            {
                if (i < otherInvenItems.Count)
                    _inventory[i].Equipment = otherInvenItems[i];
                else
                    _inventory[i].Equipment = null;

                _inventory[i].initialize();
            }
            else
            {
                _inventory[i].Equipment = null;
                _inventory[i].initialize();
                _inventory[i].SetButtonAsInventoryLock(Refresh);
            }

        _equipmentEnchantButtonParent.SetActive(false);
    }

    /// <summary>
    /// Re-checks costs and affordability for the selection and rebinds every slot. The enchant
    /// group is hidden first and shown again at the end only if an item is still selected.
    /// </summary>
    public void Refresh()
    {
        _equipmentEnchantButtonParent.SetActive(false);
        UpdateEnchantButtonState();
        UpdateEnchantCostText();

        for (var i = 0; i < _inventory.Length; i++)
        {
            if (i < MainGameManager.Instance.PlayerData.UsableInventorySlotCount)
                if (_inventory[i].SlotToggleButton.isOn)
                {
                    _inventory[i].SetButtonAsEquipmentSell(ChangeCurrentSelection, ClearCurrentSelection);
                    _inventory[i].initialize();
                    _inventory[i].SlotToggleButton.isOn = true;
                }
                else
                {
                    _inventory[i].initialize();
                    _inventory[i].SetButtonAsEquipmentSell(ChangeCurrentSelection, ClearCurrentSelection);
                }
            else
                _inventory[i].SetButtonAsInventoryLock(Refresh);
        }

        if (_currentSelection.Equipment != null)
        {
            _currentSelection.initialize();
            _equipmentEnchantButtonParent.SetActive(true);
        }
    }

    public void ChangeCurrentSelection(EquipmentData data)
    {
        _equipmentEnchantButtonParent.SetActive(false);

        // The advanced buttons stay open only when the new item has the same ID as the one last
        // cleared. Toggling the same slot off and on keeps them, while choosing another item
        // closes them and resets the counters.
        if (data == null || _pastSelectionID != data.ID) OnCloseAdvancedUpgradeButtons();

        // Clears the old icon, grade and enchant text before initialize fills them from the new
        // data.
        _currentSelection.SlotItemGradeImage.gameObject.SetActive(false);
        _currentSelection.SlotItemIconImage.sprite = null;
        _currentSelection.SlotItemGradeText.text = null;
        _currentSelection.SlotItemEnchantText.text = null;

        _currentSelection.Equipment = data;
        _currentSelection.initialize();

        _equipmentAdditionalOptionHead.gameObject.SetActive(false);
        _equipmentName.text = null;
        _enchantCost.text = null;
        _equipmentEnchantLevel.text = null;
        _equipmentOption.text = null;
        _equipmentAdditionalOption.text = null;
        // The button stays disabled until UpdateEnchantButtonState compares its cost with the rune
        // stones.
        _equipmentEnchantButton.interactable = false;

        // With null data, the labels stay empty and the enchant group stays hidden.
        if (data == null) return;

        _equipmentEnchantButtonParent.SetActive(true);
        // The table's base cost is shown first, and UpdateEnchantCostText then overwrites it with
        // GetEnchantCost(1).
        _enchantCost.text = data.tableData.BaseEnchantCost.BigNumberToString();

        _currentSelection.gameObject.SetActive(true);
        _currentSelection.SlotItemIconImage.color = new Color(1f, 1f, 1f, 1f);

        _equipmentEnchantButtonParent.gameObject.SetActive(true);

        UpdateEnchantCostText();
        UpdateEnchantButtonState();
    }

    public void ClearCurrentSelection(EquipmentData data)
    {
        // Remembers the cleared item's ID so that choosing it again keeps the advanced buttons
        // open.
        if (_currentSelection.Equipment != null) _pastSelectionID = _currentSelection.Equipment.ID;

        _currentSelection.Equipment = null;
        _currentSelection.gameObject.SetActive(false);
        _currentSelection.initialize();
        _equipmentName.text = string.Empty;
        _equipmentOption.text = string.Empty;
        _equipmentEnchantLevel.text = string.Empty;
        _enchantCost.text = string.Empty;
        _equipmentAdditionalOption.text = string.Empty;
        _equipmentAdditionalOptionHead.gameObject.SetActive(false);
        _equipmentEnchantButtonParent.SetActive(false);
    }

    /// <summary>
    /// count is the number of enchant steps sent to the server in one request.
    /// </summary>
    public void OnClickCurrnetSelectionEnchantBtn(int count)
    {
        UISoundController.Play(UISoundType.Button);
        if (_currentSelection == null)
            return;

        // All three buttons stay disabled until Refresh re-checks them after a successful
        // response.
        _equipmentEnchantButton.interactable = false;
        _equipmentEnchantTenButton.interactable = false;
        _equipmentEnchantHundredButton.interactable = false;

        // The first click starts the 2-second countdown. Later clicks only reset it to 2, so one
        // coroutine covers a whole burst. On the third click in the window the advanced buttons
        // open, and clicks while they are open push their 5-second hide back.
        if (_clickCount == 0)
        {
            _clickCount++;
            _clickResetTimer = 2f;
            StartCoroutine(ClickCountResetByTimer());
        }
        else
        {
            _clickCount++;
            _clickResetTimer = 2f;

            if (_clickCount > 2)
            {
                if (!_advencedUpgradeButtonsOpen)
                    OnOpenAdvancedEnchantButtons();
                else
                    _advancedUpgradeButtonsActivateTimer = 5f;
            }
        }

        APIHelper.HeroEquipmentWeaponEnchant(_currentSelection.Equipment.ID, count, OnSucessEnchant, OnFailedEnchant);
    }

    private void OnSucessEnchant(Boomlagoon.JSON.JSONObject json)
    {
        // The label shows the old level plus one; EnchantDataUpdate then applies the server's
        // enchant_level to the item.
        _equipmentEnchantLevel.text =
            string.Format("{0} : {1}", LanguageManager.Instance.ConvertStringInLanguage("enchant_value_text"),
                (_currentSelection.Equipment.EnchantLevel + 1).ToString());

        _currentSelection.Equipment.EnchantDataUpdate((int) json.GetNumber("enchant_level"));

        // The rune stone balance is replaced with the server's value before Refresh re-checks
        // which buttons are affordable.
        MainGameManager.Instance.PlayerData.SetRuneStone(json["rune_stone"].Number);

        Refresh();
    }

    private void OnFailedEnchant(Boomlagoon.JSON.JSONObject json)
    {
    }

    private double GetEnchantCost(int level)
    {
        var cost = 0.0;
        var equipment = _currentSelection.Equipment;
        var tableData = equipment.tableData;

        return cost;
    }

    /// <summary>
    /// Fills the 1, 10 and 100 cost labels from GetEnchantCost. It does nothing when no item is
    /// selected.
    /// </summary>
    private void UpdateEnchantCostText()
    {
        if (_currentSelection.Equipment == null)
            return;

        _enchantCost.text = GetEnchantCost(1).BigNumberToString();
        _enchantCostTen.text = GetEnchantCost(10).BigNumberToString();
        _enchantCostHundred.text = GetEnchantCost(100).BigNumberToString();
    }

    private void UpdateEnchantButtonState()
    {
        if (_currentSelection.Equipment == null)
            return;

        var a1 = GetEnchantCost(1);
        var a10 = GetEnchantCost(10);
        var a100 = GetEnchantCost(100);

        // Each button is enabled only when its cost is at most the player's current rune stones.
        _equipmentEnchantButton.interactable = a1 <= MainGameManager.Instance.PlayerData.RuneStone;
        _equipmentEnchantTenButton.interactable = a10 <= MainGameManager.Instance.PlayerData.RuneStone;
        _equipmentEnchantHundredButton.interactable = a100 <= MainGameManager.Instance.PlayerData.RuneStone;
    }

    /// <summary>
    /// Counts down in one-second steps, so the click count resets about two seconds after the last
    /// click. Clicks that set the timer back extend this loop instead of starting another
    /// coroutine.
    /// </summary>
    private IEnumerator ClickCountResetByTimer()
    {
        while (_clickResetTimer > 0)
        {
            yield return new WaitForSeconds(1f);
            _clickResetTimer--;
        }

        _clickCount = 0;
    }

    /// <summary>
    /// Hides the advanced buttons after five one-second steps with no reset in between.
    /// </summary>
    private IEnumerator AdvancedUpgradeButtonResetByTimer()
    {
        while (_advancedUpgradeButtonsActivateTimer > 0)
        {
            yield return new WaitForSeconds(1f);
            _advancedUpgradeButtonsActivateTimer--;
        }

        OnCloseAdvancedUpgradeButtons();
    }

    private void OnOpenAdvancedEnchantButtons()
    {
        // Ignored when the buttons are already open or nothing is selected, so a drag cannot start
        // a second hide countdown.
        if (_advencedUpgradeButtonsOpen)
            return;

        if (_currentSelection.Equipment == null)
            return;

        _equipmentEnchantTenButton.gameObject.SetActive(true);
        _equipmentEnchantHundredButton.gameObject.SetActive(true);

        _advencedUpgradeButtonsOpen = true;
        StartCoroutine(AdvancedUpgradeButtonResetByTimer());
    }

    private void OnCloseAdvancedUpgradeButtons()
    {
        // StopAllCoroutines ends both countdowns on this behaviour, so the counters and timers are
        // reset by hand below.
        StopAllCoroutines();

        _equipmentEnchantTenButton.gameObject.SetActive(false);
        _equipmentEnchantHundredButton.gameObject.SetActive(false);

        _advencedUpgradeButtonsOpen = false;

        _clickCount = 0;
        _clickResetTimer = 2f;
        _advancedUpgradeButtonsActivateTimer = 5f;
    }
}
