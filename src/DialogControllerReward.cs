/*
 * Shows rewards one item at a time and stacks several reward batches in a single dialog. Each
 * Build adds a DialogDataReward to a queue, together with a panel: the first batch uses the
 * scene's RewardObject, and each later batch adds a clone of it, laid out as a cascading stack
 * behind it. The visible texts and icons always describe the item at CurrentIndex of the batch at
 * the head of the queue. Pressing next advances through that batch and then drops it from the
 * stack. A timed coroutine does the same automatically when the batch has a positive CloseTime.
 * When the last batch is done, the dialog is popped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerReward : DialogController
{
    /// <summary>
    /// Offset in UI units between stacked panels; the panel at list index i is placed at (20*i,
    /// -20*i).
    /// </summary>
    private const float ObjectInterval = 20.0f;

    public GameObject RewardObject;

    [SerializeField] private Image IconImg;
    [SerializeField] private Image GradeIconImg;
    [SerializeField] private Text Title;
    [SerializeField] private Text RewardTypeDescription;
    [SerializeField] private Text NameText;
    [SerializeField] private Text CountText;
    [SerializeField] private Text RewardNumText;
    [SerializeField] private Text GradeText;
    [SerializeField] private Text NextText;
    public Sprite GradeImage;
    public Sprite SoulStoneImage;
    public Image FrameImg;

    public GameObject StageRewardEffect;

    /// <summary>
    /// Peek throws when the queue is empty, so every reader of the head batch depends on at least
    /// one queued reward.
    /// </summary>
    private DialogDataReward CurrentReward
    {
        get
        {
            return this.rewards.Peek();
        }
    }

    /// <summary>
    /// The panels list runs parallel to the rewards queue, and index 0 is always RewardObject
    /// itself.
    /// </summary>
    private GameObject LastPanel
    {
        get
        {
            return this.panels[this.panels.Count - 1];
        }
    }

    private Queue<DialogDataReward> rewards = new Queue<DialogDataReward>();
    private List<GameObject> panels = new List<GameObject>();

    protected override void Start()
    {
        base.Start();
    }

    public override void Build(DialogData data)
    {
        if (!(data is DialogDataReward)) return;
        DialogDataReward rewardData = data as DialogDataReward;

        // The first batch reuses RewardObject. Later batches clone it at the last panel's
        // position, then MoveObjects lays out the whole stack and RewardObject is moved back to
        // the front.
        if (this.rewards.Count == 0)
        {
            this.rewards.Enqueue(rewardData);
            this.panels.Add(RewardObject);
        }
        else
        {
            Vector3 originalPosition = LastPanel.transform.localPosition;
            GameObject newPanel = Instantiate<GameObject>(RewardObject);
            newPanel.name = this.rewards.Count.ToString();
            newPanel.transform.parent = transform;
            newPanel.transform.localScale = Vector3.one;
            newPanel.transform.localPosition = originalPosition;

            this.rewards.Enqueue(rewardData);
            this.panels.Add(newPanel);
            MoveObjects();
            RewardObject.transform.SetAsLastSibling();
        }

        Title.text = LanguageManager.Instance.ConvertStringInLanguage("main_reward", string.Empty);
        // This redraws from the head of the queue at index 0, but the counter text below is then
        // set from the batch just added.
        this.UpdateByIndex(0);
        RewardNumText.text = string.Format("{0} / {1}", rewardData.CurrentIndex + 1, rewardData.Rewards.Length);

        // The auto-close coroutine is started only for the first batch; for later batches, the
        // coroutine is restarted by next-button presses and by PopReward.
        if (this.rewards.Count == 1)
            StartCoroutine("DelayedClose");
        DoShowEffect(rewardData.ShowingEffect);
    }

    /// <summary>
    /// The stage reward effect is hidden first, so only STAGE_REWARD turns it on and any other
    /// value leaves it off.
    /// </summary>
    private void DoShowEffect(DialogDataReward.Effect effectType)
    {
        StageRewardEffect.SetActive(false);

        switch (effectType)
        {
            case DialogDataReward.Effect.NONE:
                break;
            case DialogDataReward.Effect.STAGE_REWARD:
                StageRewardEffect.SetActive(true);
                break;
        }
    }

    public void OnClickCloseBtn()
    {
        UISoundController.Play(UISoundType.Button);
        DialogManager.Instance.PopTargetedDialogOnce(DialogType.Reward);
        // Closes the reward dialog through the dialog manager.
        StopCoroutine(DelayedClose());
    }

    public override void OnClose()
    {
        base.OnClose();

        // Every cloned panel beyond RewardObject is destroyed. The loop stops at one entry, so
        // RewardObject itself is never destroyed, and Clear then empties both collections.
        while (this.rewards.Count > 1)
        {
            Destroy(LastPanel);
            this.rewards.Dequeue();
            this.panels.RemoveAt(panels.Count - 1);
        }

        this.panels.Clear();
        this.rewards.Clear();

        // The RewardObject is returned to the origin, so the next Build starts the stack from (0,
        // 0).
        RewardObject.transform.localPosition = Vector2.zero;
    }

    public void OnClickNextBtn()
    {
        UISoundController.Play(UISoundType.Button);
        // Any pending auto-close is cancelled, so a manual step and a timed step cannot both act
        // on the same item.
        StopCoroutine("DelayedClose");

        // If Reward Window Is Empty --> Close
        if (this.rewards.Count == 0)
        {
            DialogManager.Instance.PopTargetedDialogOnce(DialogType.Reward);
            return;
        }

        // If Current Reward data has no more to show --> destroy panel
        if (rewards.Peek().CurrentIndex == rewards.Peek().Rewards.Length - 1)
        {
            PopReward();
        }
        else
        {
            rewards.Peek().IncreaseIndex();
            UpdateByIndex(rewards.Peek().CurrentIndex);
            StartCoroutine("DelayedClose");
        }
    }

    /// <summary>
    /// Each panel is placed by its list index, then made the first sibling in turn, so the last
    /// panel in the list ends up drawn furthest back; for three panels, the positions are (0,0),
    /// (20,-20) and (40,-40).
    /// </summary>
    private void MoveObjects()
    {
        GameObject[] objects = this.panels.ToArray();

        for (int i = 0; i < objects.Length; i++)
        {
            Vector3 position = Vector3.zero;
            position.x += DialogControllerReward.ObjectInterval * i;
            position.y -= DialogControllerReward.ObjectInterval * i;
            objects[i].transform.localPosition = position;

            objects[i].transform.SetAsFirstSibling();
        }
    }

    /// <summary>
    /// With more than one batch, the head batch is dequeued while the last panel in the list is
    /// destroyed, so the stack shrinks by one and the fields redraw the new head at its saved
    /// index. With one batch left, the dialog is closed instead.
    /// </summary>
    private void PopReward()
    {
        if (this.rewards.Count > 1)
        {
            Destroy(LastPanel);
            this.rewards.Dequeue();
            this.panels.RemoveAt(this.panels.Count - 1);

            MoveObjects();
            UpdateByIndex(rewards.Peek().CurrentIndex);
            StartCoroutine("DelayedClose");
        }
        else
        {
            this.rewards.Clear();
            this.panels.Clear();
            DialogManager.Instance.PopTargetedDialogOnce(DialogType.Reward);
        }
    }

    /// <summary>
    /// Resets the icon to a centered 114x114 box with the rank-1 frame, hides the grade and sets
    /// the button label; SetDataInfo then overrides these per reward type.
    /// </summary>
    public void UpdateByIndex(int index)
    {
        IconImg.sprite = null;
        NameText.text = string.Empty;
        CountText.text = string.Empty;

        // The button reads "close" on the batch's last item and "next_reward" on every other item;
        // for a batch of three, it shows next, next, then close.
        if (this.rewards.Peek().Rewards.Length == rewards.Peek().CurrentIndex + 1)
        {
            NextText.text = LanguageManager.Instance.ConvertStringInLanguage("close", string.Empty);
        }
        else
        {
            NextText.text = LanguageManager.Instance.ConvertStringInLanguage("next_reward", string.Empty);
        }

        RewardTypeDescription.text = rewards.Peek().RewardReasonKey;
        IconImg.sprite = rewards.Peek().Rewards[index].GetRewardIconSprite();
        IconImg.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        IconImg.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        IconImg.rectTransform.anchoredPosition = new Vector2(0, 0);
        IconImg.rectTransform.pivot = new Vector2(0.5f, 0.5f);
        IconImg.rectTransform.sizeDelta = new Vector2(114, 114);
        this.FrameImg.sprite = ResourceManager.Instance.LoadSprite(string.Format("item_rank/item_rank{0}", 1));
        this.GradeIconImg.gameObject.SetActive(false);
        GradeText.text = string.Empty;

        // The counter is one-based; with CurrentIndex 1 in a batch of 5, it shows "2 / 5".
        RewardNumText.text = string.Format("{0} / {1}", rewards.Peek().CurrentIndex + 1, rewards.Peek().Rewards.Length);

        SetDataInfo(index);
    }

    public void SetDataInfo(int index)
    {
        // The reward's Identifier is cast to the type each branch needs: a race, a character ID,
        // an equipment ID, a string material ID or a consumable ID.
        var type = rewards.Peek().Rewards[index].Type;

        switch (type)
        {
            case RewardStruct.RewardType.GROUP_SOUL_STONE:
                IconImg.SetNativeSize();
                CountText.text = ((int)rewards.Peek().Rewards[index].Value).ToString();
                // Only the four listed races set a name; any other race value leaves NameText
                // empty from the reset.
                switch ((AbilityDataBase.RACE)rewards.Peek().Rewards[index].Identifier)
                {
                    case AbilityDataBase.RACE.HUMAN:
                        NameText.text = LanguageManagerExtension.ToLocalized("group_soul_stone_human", string.Empty);
                        this.GradeText.text = string.Empty;
                        break;
                    case AbilityDataBase.RACE.ELF:
                        NameText.text = LanguageManagerExtension.ToLocalized("group_soul_stone_elf", string.Empty);
                        this.GradeText.text = string.Empty;
                        break;
                    case AbilityDataBase.RACE.ORC:
                        NameText.text = LanguageManagerExtension.ToLocalized("group_soul_stone_orc", string.Empty);
                        this.GradeText.text = string.Empty;
                        break;
                    case AbilityDataBase.RACE.FURRY:
                        NameText.text = LanguageManagerExtension.ToLocalized("group_soul_stone_furry", string.Empty);
                        this.GradeText.text = string.Empty;
                        break;
                }
                break;
            case RewardStruct.RewardType.HERO:
                IconImg.SetNativeSize();
                // Hero portraits are scaled to three times native size and anchored to the bottom
                // center, 7 units up, so the figure stands on the frame's lower edge.
                IconImg.rectTransform.sizeDelta *= 3.0f;
                IconImg.rectTransform.anchorMax = new Vector2(0.5f, 0f);
                IconImg.rectTransform.anchorMin = new Vector2(0.5f, 0f);
                IconImg.rectTransform.anchoredPosition = new Vector2(0, 7);
                IconImg.rectTransform.pivot = new Vector2(0.5f, 0f);
                CountText.text = string.Empty;
                int unique_ID = (int)rewards.Peek().Rewards[index].Identifier;
                CharacterTableData tableDataForReward = CharacterManager.Instance.GetTableData(unique_ID);
                this.GradeIconImg.gameObject.SetActive(true);
                this.GradeIconImg.sprite = GradeImage;
                this.GradeText.text = tableDataForReward.Grade.ToString();
                NameText.text = LanguageManager.Instance.ConvertStringInLanguage(tableDataForReward.Description.CharacterNameKey, string.Empty);
                break;
            case RewardStruct.RewardType.HERO_SOUL_STONE:
                IconImg.SetNativeSize();
                IconImg.rectTransform.sizeDelta *= 3.0f;
                IconImg.rectTransform.anchorMax = new Vector2(0.5f, 0f);
                IconImg.rectTransform.anchorMin = new Vector2(0.5f, 0f);
                IconImg.rectTransform.anchoredPosition = new Vector2(0, 7);
                IconImg.rectTransform.pivot = new Vector2(0.5f, 0f);
                CountText.text = ((int)rewards.Peek().Rewards[index].Value).ToString();
                int soul_stone_ID = (int)rewards.Peek().Rewards[index].Identifier;
                CharacterTableData tableDataForRewardSoulStone = CharacterManager.Instance.GetTableData(soul_stone_ID);
                this.GradeIconImg.gameObject.SetActive(true);
                this.GradeIconImg.sprite = SoulStoneImage;
                this.GradeText.text = string.Empty;
                // The name key is "soul_stone_" followed by the character's category.
                string soulStoneName = string.Format("{0}_{1}", "soul_stone", tableDataForRewardSoulStone.CharacterCategory);
                this.NameText.text = LanguageManager.Instance.ConvertStringInLanguage(soulStoneName, string.Empty);
                break;
            case RewardStruct.RewardType.EQUIPMENTS:
                IconImg.SetNativeSize();
                CountText.text = string.Empty;
                int equipID = (int)rewards.Peek().Rewards[index].Identifier;
                CSVData.EquipmentData equipData = CSVData.Instance.GetEquipmentDataById(equipID);
                this.GradeIconImg.gameObject.SetActive(true);
                this.GradeIconImg.sprite = GradeImage;
                this.GradeText.text = equipData.Grade.ToString();
                NameText.text = LanguageManager.Instance.ConvertStringInLanguage(equipData.Name, string.Empty);
                // Equipment is the only type that replaces the rank-1 frame, choosing the frame
                // sprite by the item's grade.
                this.FrameImg.sprite = ResourceManager.Instance.LoadSprite(string.Format("item_rank/item_rank{0}", equipData.Grade));
                break;
            case RewardStruct.RewardType.MATERIALS:
                IconImg.SetNativeSize();
                var materialReward = rewards.Peek().Rewards[index];
                var materialData = CSVData.Instance.GetMaterialDataByID((string)materialReward.Identifier);
                CountText.text = materialReward.Value.ToString();
                NameText.text = LanguageManager.Instance.ConvertStringInLanguage(materialData.Name, string.Empty);
                break;
            case RewardStruct.RewardType.CONSUMABLES:
                IconImg.SetNativeSize();
                var consumableReward = rewards.Peek().Rewards[index];
                var consumableData = CSVData.Instance.GetConsumableDataByID((int)consumableReward.Identifier);
                CountText.text = consumableReward.Value.ToString();
                NameText.text = LanguageManager.Instance.ConvertStringInLanguage(consumableData.Name, string.Empty);
                break;
            case RewardStruct.RewardType.RUNE_STONE:
            case RewardStruct.RewardType.ANCIENT_COIN:
            case RewardStruct.RewardType.HONOR_COIN:
                CountText.text = rewards.Peek().Rewards[index].Value.ToBigNum();
                // The lowercase enum name is used as the language key; for example, RUNE_STONE
                // looks up "rune_stone".
                NameText.text = LanguageManager.Instance.ConvertStringInLanguage(type.ToString().ToLower(), string.Empty);
                break;
            case RewardStruct.RewardType.GEM:
            case RewardStruct.RewardType.DUNGEON_TICKET:
            case RewardStruct.RewardType.LEAGUE_TICKET:
                CountText.text = rewards.Peek().Rewards[index].Value.ToBigNum();
                NameText.text = LanguageManager.Instance.ConvertStringInLanguage(type.ToString().ToLower(), string.Empty);
                break;
            case RewardStruct.RewardType.GOLD:
                // The count shown is the reward Value multiplied by the current result of
                // Calculator.EarnGoldPerMinute, then formatted with ToBigNum.
                CountText.text = (rewards.Peek().Rewards[index].Value * Calculator.EarnGoldPerMinute()).ToBigNum();
                NameText.text = LanguageManager.Instance.ConvertStringInLanguage("gold", string.Empty);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Waits for the head batch's CloseTime and then pops it. With a CloseTime of zero or less, it
    /// does nothing, and the batch stays until a button is pressed.
    /// </summary>
    private IEnumerator DelayedClose()
    {
        if (rewards.Peek().CloseTime > 0)
        {
            yield return new WaitForSeconds(rewards.Peek().CloseTime);
            PopReward();
        }
    }
}

/// <summary>
/// A single reward batch: the items, a localized reason text, the auto-close delay in seconds, an
/// optional effect, and the index of the item being shown.
/// </summary>
public class DialogDataReward : DialogData
{
    public enum Effect
    {
        NONE = 0,
        STAGE_REWARD
    }

    public DialogDataReward(string rewardReasonKey, RewardStruct[] rewards, float closeTime, DialogDataReward.Effect showingEffect = DialogDataReward.Effect.NONE) : base(DialogType.Reward)
    {
        // The reason key is localized once here, with "[Reward]" passed as the fallback; a null or
        // empty key uses "main_reward".
        this.RewardReasonKey = string.IsNullOrEmpty(rewardReasonKey) ?
            "main_reward".ToLocalized("[Reward]") : rewardReasonKey.ToLocalized("[Reward]");
        this.Rewards = rewards;
        this.ShowingEffect = showingEffect;
        this.CloseTime = closeTime;
        this.CurrentIndex = 0;
    }

    public RewardStruct[] Rewards { get; private set; }
    public string RewardReasonKey { get; private set; }
    public float CloseTime { get; private set; }
    public int CurrentIndex { get; private set; }
    public DialogDataReward.Effect ShowingEffect { get; private set; }

    /// <summary>
    /// No upper bound is checked here; OnClickNextBtn calls this only when the index is below the
    /// last item.
    /// </summary>
    public void IncreaseIndex()
    {
        ++CurrentIndex;
    }
}
