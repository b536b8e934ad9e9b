/*
 * Runs the adventure tab, which lays out one AdventureListItem row per dispatchable adventure in
 * PlayerData and handles two gem actions, refreshing the list and adding a slot. Initialize must
 * run first: it sets the flag Update waits on and subscribes to AdventureEnd, which reward claims
 * post, so the rows get rebuilt. Each frame, Update switches the refresh button between free and
 * gem modes based on a 30-minute cooldown kept in PlayerPrefs, and stores the matching handler in
 * _swapingRefreshFunc for OnClickListRefresh to call. Confirm dialogs lead to APIHelper requests,
 * and each success handler updates PlayerData before SetAdventureList redraws the rows.
 */
using Boomlagoon.JSON;
using System;
using System.CodeDom;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIComponentAdventureTab : UIComponent
    {
        /// <summary>
        /// Rows created so far, in display order, where index i shows ExcutableAdventureList[i].
        /// </summary>
        public List<AdventureListItem> AdventureList = new List<AdventureListItem>();
        public RectTransform AdventureListGrid;
        public GameObject PrefabAdventureListItem;
        public Text RefreshTimeText;
        public Text ListRefreshText;
        public GameObject GemCostImage;
        public Text ListRefreshBtnText;
        public Text ListRefreshCostText;
        public Text AddSlotBtnText;
        public Text AddSlotCostText;
        public Image AddSlotCostImage;
        public Button AddMaxSlotBtn;
        public Button ListRefreshBtn;
        public RectTransform CostHolderPanel;
        public Text FreeText;
        public EventTagController ChangeSlotEventTag;
        public EventTagController AddSlotEventTag;
        private bool _isInitialized;
        private Action _swapingRefreshFunc;
        private int adventureListRefreshCost;
        private int adventureAddSlotCost;
        private float _originPositionY;
        /// <summary>
        /// Caches the stored refresh-time string so it is parsed only when the PlayerPrefs value
        /// changes. lastTime holds that time plus 30 minutes, which is when the next free refresh
        /// opens.
        /// </summary>
        private string last;
        private DateTime lastTime;

        public override void Initialize()
        {
            this._originPositionY = this.AdventureListGrid.anchoredPosition.y;
            base.Initialize();
            this._isInitialized = true;
            this.AddSlotCostText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
            this.ListRefreshCostText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
            this.ListRefreshText.text = ConstantValue.ListRefreshText.ToLocalized(string.Empty);
            this.ListRefreshBtnText.text = ConstantValue.ListRefreshBtnText.ToLocalized(string.Empty);
            this.AddSlotBtnText.text = ConstantValue.AddSlotBtnText.ToLocalized(string.Empty);
            // AdventureListItem.OnSuccessGetReward posts AdventureEnd, which rebuilds the rows
            // here.
            Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.AdventureEnd, this.AdventureListChanged);
        }

        /// <summary>
        /// Costs are read again on every entry, so a changed value is picked up the next time the
        /// tab opens.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            this.adventureListRefreshCost = Singleton.Normal<EventManager>.Instance.GetConstantValue("adventrue_list_refresh_cost", string.Empty);
            this.adventureAddSlotCost = Singleton.Normal<EventManager>.Instance.GetConstantValue("adventure_add_slot_cost", string.Empty);
            this.AddSlotEventTag.SetEventTag("adventure_add_slot_cost");
            this.AddSlotCostText.text = this.adventureAddSlotCost.ToString();
            this.SetAdventureList();
            this.ResetListPosition();
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        /// <summary>
        /// Does nothing until Initialize has run, and nothing while the tab's scale is zero.
        /// </summary>
        public void Update()
        {
            if (!this._isInitialized)
                return;
            if (this.transform.localScale == Vector3.zero)
                return;
            // The default time is far in the past, so when no time is stored the cooldown is
            // already over and the first refresh is free.
            string string1 = PlayerPrefs.GetString(ConstantValue.LastAdventureListRefreshTime, "0001-01-01 00:00:00");
            if (this.last != string1)
            {
                this.last = string1;
                this.lastTime = DateTime.ParseExact(this.last, "yyyy-MM-dd HH:mm:ss", null).AddMinutes(30.0);
            }
            DateTime lastTime = this.lastTime;
            // Cooldown over: the button is free and enabled regardless of the gem balance.
            if (lastTime < ServerTime.Now)
            {
                this.RefreshTimeText.text = "00 : 00";
                this.ListRefreshBtn.interactable = true;
                this.ListRefreshBtnText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.AdventureRefreshBtnFreeText, string.Empty);
                this.GemCostImage.SetActive(false);
                this._swapingRefreshFunc = this.OnClickListRefreshFree;
                this.FreeText.gameObject.SetActive(true);
                this.CostHolderPanel.gameObject.SetActive(false);
                this.ChangeSlotEventTag.SetEventTag("adventrue_list_refresh_cost");
                this.ListRefreshCostText.alignment = TextAnchor.MiddleCenter;
            }
            else
            {
                this._swapingRefreshFunc = this.OnClickListRefreshToGem;
                this.GemCostImage.SetActive(true);
                // Paid mode: the button is disabled when the player has fewer gems than the
                // refresh cost.
                if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gem < this.adventureListRefreshCost)
                    this.ListRefreshBtn.interactable = false;
                else
                    this.ListRefreshBtn.interactable = true;
                this.FreeText.gameObject.SetActive(false);
                this.CostHolderPanel.gameObject.SetActive(true);
                this.ListRefreshBtnText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.ListRefreshBtnText, string.Empty);
                this.ListRefreshCostText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
                this.ListRefreshCostText.text = this.adventureListRefreshCost.ToString();
                this.ChangeSlotEventTag.SetEventTag("adventrue_list_refresh_cost");
                this.ListRefreshCostText.alignment = TextAnchor.MiddleLeft;
                string minutesText;
                // Only the Minutes and Seconds parts are shown, each padded to two digits by hand.
                // For example, a refresh stored at 10:00:00 opens at 10:30:00, so at 10:21:05 the
                // label reads 08 : 55.
                if ((lastTime - ServerTime.Now).Minutes < 10)
                    minutesText = string.Format("0{0}", (lastTime - ServerTime.Now).Minutes.ToString());
                else
                    minutesText = (lastTime - ServerTime.Now).Minutes.ToString();
                string secondsText;
                if ((lastTime - ServerTime.Now).Seconds < 10)
                    secondsText = string.Format("0{0}", (lastTime - ServerTime.Now).Seconds.ToString());
                else
                    secondsText = (lastTime - ServerTime.Now).Seconds.ToString();
                this.RefreshTimeText.text = string.Format("{0} : {1}", minutesText, secondsText);
            }
            // When gems are short, the add-slot button is disabled. When the slot count is already
            // at the maximum, the method returns and leaves the button as SetAdventureList set it.
            if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gem < this.adventureAddSlotCost)
            {
                this.AddMaxSlotBtn.interactable = false;
            }
            else
            {
                if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.ExcutableAdventureList.Count >= ConstantValue.AdventureMaxSlotCount)
                    return;
                this.AddMaxSlotBtn.interactable = true;
            }
        }

        /// <summary>
        /// Fills rows from ExcutableAdventureList. Rows that already exist at an index are reused
        /// and updated, and new rows are created only for indexes past the current row count. A
        /// row's margin is chosen only when it is created, from its index among count rows.
        /// </summary>
        public void SetAdventureList()
        {
            OwnAdventureData[] adventureDatas = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.ExcutableAdventureList.ToArray();
            int count = adventureDatas.Length;
            for (int index = 0; index < count; ++index)
            {
                if (index < this.AdventureList.Count)
                {
                    this.AdventureList[index].UpdateByData(adventureDatas[index]);
                }
                else
                {
                    GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.PrefabAdventureListItem, Vector3.zero, Quaternion.identity);
                    gameObject.transform.SetParent(this.AdventureListGrid);
                    gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                    gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                    AdventureListItem component = gameObject.GetComponent<AdventureListItem>();
                    component.UpdateByData(adventureDatas[index]);
                    this.AdventureList.Add(component);
                    // With three adventures, row 0 gets TOP, row 1 gets MIDDLE and row 2 gets
                    // BOTTOM.
                    if (index == 0)
                        component.SetMargin(LIST_ITEM_POSITION.TOP);
                    else if (index < count - 1)
                        component.SetMargin(LIST_ITEM_POSITION.MIDDLE);
                    else
                        component.SetMargin(LIST_ITEM_POSITION.BOTTOM);
                }
            }
            // The grid height is 136 per adventure minus 4, so three adventures give 404 and the
            // scroll area fits the rows.
            this.AdventureListGrid.sizeDelta = (Vector2)new Vector3(750f, 136 * Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.ExcutableAdventureList.Count - 4, 0.0f);
            // At the slot maximum, the add-slot button is disabled, its cost text, icon and event
            // tag are hidden, and its label shows the max text.
            if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.ExcutableAdventureList.Count < ConstantValue.AdventureMaxSlotCount)
                return;
            this.AddMaxSlotBtn.interactable = false;
            this.AddSlotBtnText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("adventure_slot_max", string.Empty);
            this.AddSlotCostText.text = string.Empty;
            this.AddSlotCostText.alignment = TextAnchor.MiddleCenter;
            this.AddSlotCostImage.gameObject.SetActive(false);
            this.AddSlotEventTag.gameObject.SetActive(false);
        }

        /// <summary>
        /// Scrolls the list back to its start and stops any scroll momentum. The grid's parent must
        /// hold the ScrollRect.
        /// </summary>
        private void ResetListPosition()
        {
            this.AdventureListGrid.anchoredPosition = Vector2.zero;
            this.AdventureListGrid.transform.parent.GetComponent<ScrollRect>().velocity = Vector2.zero;
        }

        public void OnFailed(JSONObject obj)
        {
        }

        /// <summary>
        /// Opens a gem cost dialog and passes AdventureIncreaseMaxSlot to it as the callback.
        /// </summary>
        public void OnClickAddSlotBtn()
        {
            UISoundController.Play(UISoundType.Button);
            Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataConfirmCost(string.Empty, Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.AdventureAddMaxSlotConfirmGem, string.Empty), COST_TYPE.GEM, this.adventureAddSlotCost, this.AdventureIncreaseMaxSlot, null));
        }

        public void AdventureIncreaseMaxSlot()
        {
            // The button is disabled while the request is in flight. Update or OnSuccessAddSlot
            // enables it again while slots remain below the maximum and gems suffice.
            this.AddMaxSlotBtn.interactable = false;
            APIHelper.AdventureIncreaseMaxSlot(this.adventureAddSlotCost, this.OnSuccessAddSlot, this.OnFailed);
        }

        public void OnClickListRefreshToGem()
        {
            UISoundController.Play(UISoundType.Button);
            Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataConfirmCost(string.Empty, Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.AdventureListRefreshConfirmGem, string.Empty), COST_TYPE.GEM, this.adventureListRefreshCost, this.AdventureListImmediateRefresh, null));
        }

        public void AdventureListImmediateRefresh()
        {
            APIHelper.AdventureListImmediateRefresh(this.adventureListRefreshCost, this.OnSuccessAdventureListRefresh, this.OnFailed);
        }

        /// <summary>
        /// Blocks a refresh if any row holds an unclaimed reward, returning at the first such row.
        /// It also blocks a refresh when no row is Excutable. Both cases show a fade alert.
        /// Otherwise it calls whichever handler Update chose.
        /// </summary>
        public void OnClickListRefresh()
        {
            UISoundController.Play(UISoundType.Button);
            bool allDispatched = true;
            for (int index = 0; index < this.AdventureList.Count; ++index)
            {
                if (this.AdventureList[index].CurrentState == AdventureListItem.AdventureState.Excutable)
                {
                    allDispatched = false;
                }
                else if (this.AdventureList[index].CurrentState == AdventureListItem.AdventureState.AdventureEnd)
                {
                    Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataFadeAlert(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("adventure_refesh_not_get_reward", string.Empty), null, 1.5f));
                    return;
                }
            }
            if (!allDispatched)
                this._swapingRefreshFunc();
            else
                Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataFadeAlert(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.AdventureAllDispatchedWarning, string.Empty), null, 1.5f));
        }

        /// <summary>
        /// The cooldown timestamp is saved as soon as the request is sent, in the same format
        /// Update parses, so Update starts the 30-minute countdown on its next frame.
        /// </summary>
        public void OnClickListRefreshFree()
        {
            UISoundController.Play(UISoundType.Button);
            APIHelper.AdventureListRefresh(this.OnSuccessAdventureListRefresh, this.OnFailed);
            PlayerPrefs.SetString(ConstantValue.LastAdventureListRefreshTime, ServerTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        public void AdventureListRefresh()
        {
            APIHelper.AdventureListRefresh(this.OnSuccessAdventureListRefresh, this.OnFailed);
        }

        /// <summary>
        /// A refresh response carries the new list in result and may carry an updated gem balance.
        /// </summary>
        public void OnSuccessAdventureListRefresh(JSONObject json)
        {
            JSONArray array = json.GetArray("result");
            if (json.ContainsKey("gem"))
            {
                int gem = (int)json["gem"].Number;
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGem(gem);
            }
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.OnSuccessRefreshAdventureList(array);
            this.SetAdventureList();
        }

        /// <summary>
        /// The response gives the new gem total and the new adventure's id and metadata id. The
        /// adventure is looked up by id in PlayerData, given its table row from CSVData, and added
        /// at index Count of ExcutableAdventureList before the rows are rebuilt.
        /// </summary>
        public void OnSuccessAddSlot(JSONObject json)
        {
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGem((int)json.GetNumber("gem"));
            OwnAdventureData ownAdventureData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetOwnAdventureData((int)json["result"].Obj["id"].Number);
            int metadataId = (int)json["result"].Obj["adventure_metadata_id"].Number;
            CSVData.AdventureData adventureData = Singleton.Normal<CSVData>.Instance.GetAdventureData(metadataId);
            ownAdventureData.SetMetadata(metadataId, adventureData);
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AddAdventureSlot(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.ExcutableAdventureList.Count, ownAdventureData);
            this.SetAdventureList();
            // Reaching the maximum switches the add-slot controls to the max state, as
            // SetAdventureList does, and shows an alert. Otherwise the button is enabled again.
            if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.ExcutableAdventureList.Count >= ConstantValue.AdventureMaxSlotCount)
            {
                this.AddMaxSlotBtn.interactable = false;
                this.AddSlotBtnText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("adventure_slot_max", string.Empty);
                this.AddSlotCostText.text = string.Empty;
                this.AddSlotCostText.alignment = TextAnchor.MiddleCenter;
                this.AddSlotCostImage.gameObject.SetActive(false);
                this.AddSlotEventTag.gameObject.SetActive(false);
                Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataFadeAlert(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("adventure_slot_max_desc", string.Empty), null, 1.5f));
            }
            else
            {
                this.AddMaxSlotBtn.interactable = true;
                this.AddSlotCostText.alignment = TextAnchor.MiddleLeft;
            }
        }

        public void AdventureListChanged()
        {
            this.SetAdventureList();
        }

        /// <summary>
        /// Only hands the list to PlayerData; the rows are not redrawn here.
        /// </summary>
        public void OnSuccessGetAdventureList(JSONObject json)
        {
            JSONArray array = json.GetArray("result");
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.OnSuccessGetExcutableAdventureList(array);
        }

        /// <summary>
        /// The help text is the general description followed by the reward description, separated
        /// by a blank line.
        /// </summary>
        public void OnClickAdventureHelp()
        {
            Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataAlert("toggle_tab_adventure".ToLocalized(string.Empty), string.Format("{0}\n\n{1}", "adventure_help_desc".ToLocalized(string.Empty), "adventure_help_reward_desc".ToLocalized(string.Empty)), null));
        }
    }
