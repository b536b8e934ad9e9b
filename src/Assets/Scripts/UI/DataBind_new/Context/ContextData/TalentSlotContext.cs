/*
 * Bindable talent slot for a hero's talent list. The CreateForTalentSelection and
 * CreateForTalentAdd factories build it through the private constructor. Each sets the cost
 * display and button state and stores a click closure, which SubmitMessage runs. Clicking pushes a
 * cost-confirm dialog. Its OK action calls APIHelper.UpdateTalent, and the response then updates
 * the player's costs, overwrites the talent, recomputes HasEnoughCost, refreshes the hero's
 * talent, pops the dialog and calls OpenTalent. HasEnoughCost always comes from
 * PlayerData.CheckCurrency for the cost in question.
 */
namespace Ignite.DataBind.Data
{
    using System;
    using Slash.Unity.DataBind.Core.Data;
    using UnityEngine;

    public class TalentSlotContext : Context
    {
        #region Value Fields


        private readonly Property<bool> isButtonDisabledProperty = new Property<bool>();
        private readonly Property<bool> hasCostProperty = new Property<bool>();
        private readonly Property<Sprite> iconProperty = new Property<Sprite>();
        private readonly Property<string> talentDescProperty = new Property<string>();
        private readonly Property<string> talentNameProperty = new Property<string>();
        private readonly Property<Sprite> costIconProperty = new Property<Sprite>();
        private readonly Property<string> costValueProperty = new Property<string>();
        private readonly Property<string> talentLevelProperty = new Property<string>();
        private readonly Property<string> talentButtonTextProperty = new Property<string>();
        private readonly Property<bool> hasEnoughCostProperty = new Property<bool>();
        #endregion

        #region Constructors
        /// <summary>
        /// descOffset is passed straight to GetTalentDetailStringSet. Callers pass 1 for talents
        /// not yet opened and 0 for owned ones. This constructor checks affordability against the
        /// enchant cost, and both factories then recheck it against the cost they actually display.
        /// </summary>
        private TalentSlotContext(TalentData data, int descOffset) : base()
        {
            var tableData = data.TableData;
            // If localization fails, the fallback is a fixed prefix plus the raw title key. The
            // description's localized format string is filled with the talent's detail strings.
            TalentName = tableData.StrTitle.ToLocalized("텔런트 : " + tableData.StrTitle);
            TalentDesc = string.Format(tableData.StrDescription.ToLocalized("[텔런트설명]"), data.GetTalentDetailStringSet(descOffset));
            Icon = Singleton.Normal<ResourceManager>.Instance.LoadSprite("icon_talent/" + string.Format("{0}", tableData.IconResource));

            UpdateButtonActivity(data.GetCostType(), data.GetTalentEnchantCost());
        }
        #endregion

        #region Properties
        public bool IsButtonActive
        {
            get { return isButtonDisabledProperty.Value; }
            private set { isButtonDisabledProperty.Value = value; }
        }

        public bool HasCost
        {
            get { return hasCostProperty.Value; }
            private set { hasCostProperty.Value = value; }
        }

        public Sprite Icon
        {
            get { return iconProperty.Value; }
            private set { iconProperty.Value = value; }
        }

        public string TalentDesc
        {
            get { return talentDescProperty.Value; }
            private set { talentDescProperty.Value = value; }
        }

        public string TalentName
        {
            get { return talentNameProperty.Value; }
            private set { talentNameProperty.Value = value; }
        }

        public Sprite CostIcon
        {
            get { return costIconProperty.Value; }
            private set { costIconProperty.Value = value; }
        }

        public string CostValue
        {
            get { return costValueProperty.Value; }
            private set { costValueProperty.Value = value; }
        }

        public string TalentLevel
        {
            get { return talentLevelProperty.Value; }
            private set { talentLevelProperty.Value = value; }
        }

        public string TalentButtonText
        {
            get { return talentButtonTextProperty.Value; }
            private set { talentButtonTextProperty.Value = value; }
        }

        public bool HasEnoughCost
        {
            get { return hasEnoughCostProperty.Value; }
            private set { hasEnoughCostProperty.Value = value; }
        }
        #endregion
        #region Update Methods
        /// <summary>
        /// Starts as a no-op. A slot that never gets a closure, such as a selected talent, does
        /// nothing on SubmitMessage rather than throwing.
        /// </summary>
        private Action ButtonClicked = () => { };
        /// <summary>
        /// A level of 0 or below means the talent is not opened yet. It shows the open cost and no
        /// level text. An owned talent shows "Lv." plus its level, for example "Lv.2", and the
        /// fixed change cost.
        /// </summary>
        public static TalentSlotContext CreateForTalentSelection(HirableHeroData heroData, TalentData data)
        {
            TalentSlotContext res = null;
            if (data.Level <= 0)
            {
                res = new TalentSlotContext(data, 1);
                res.TalentLevel = string.Empty;
                res.CostIcon = data.TableData.OpenCostType.ToIcon();
                res.CostValue = TalentData.GetFormalOpenCostBigNum(data.GetTalentOpenCost(), data.TableData.OpenCostType);
            }
            else
            {
                res = new TalentSlotContext(data, 0);
                res.TalentLevel = "Lv." + data.Level.ToString();
                res.CostIcon = ConstantValue.ChangeTalentCostType.ToIcon();
                res.CostValue = TalentData.GetFormalOpenCostBigNum(ConstantValue.ChangeTalentCostValue, ConstantValue.ChangeTalentCostType);
            }

            res.HasCost = true;
            // Affordability is checked against the same cost type and value chosen for display
            // above.
            res.UpdateButtonActivity(data.Level <= 0 ? data.TableData.OpenCostType : ConstantValue.ChangeTalentCostType,
                data.Level <= 0 ? data.GetTalentOpenCost() : ConstantValue.ChangeTalentCostValue);

            // The selected talent gets an inactive button, no button text and no click action, and
            // returns early.
            if (data.IsSelected)
            {
                res.IsButtonActive = false;
                return res;
            }
            else
            {
                res.IsButtonActive = true;
                res.TalentButtonText = "talent_change_title".ToLocalized("[특성 변경]");
                // The closure captures data and reads data.Level again at click time. An unopened
                // talent gets the add-style dialog but is told to pop the TalentChange dialog when
                // done, while an owned one gets the change dialog.
                res.ButtonClicked = () =>
                {
                    if (data.Level <= 0)
                    {
                        var dialogData = res.CreateSub_AddTalentButton(heroData, data.TableData, DialogType.TalentChange);
                        Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
                    }
                    else
                    {
                        var dialogData = res.CreateSub_ChangeTalentDialog(heroData, data.TableData);
                        Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
                    }
                };
            }

            return res;
        }

        /// <summary>
        /// Slot for adding a talent. It always shows the open cost with description offset 1, and
        /// only unselected talents get a clickable button.
        /// </summary>
        public static TalentSlotContext CreateForTalentAdd(HirableHeroData heroData, TalentData data)
        {
            TalentSlotContext res = new TalentSlotContext(data, 1);
            res.TalentLevel = string.Empty;
            res.HasCost = true;
            res.CostIcon = data.TableData.OpenCostType.ToIcon();
            res.CostValue = TalentData.GetFormalOpenCostBigNum(data.GetTalentOpenCost(), data.TableData.OpenCostType);
            res.UpdateButtonActivity(data.TableData.OpenCostType, data.GetTalentOpenCost());
            if (data.IsSelected)
            {
                res.IsButtonActive = false;
            }
            else
            {
                res.IsButtonActive = true;
                res.TalentButtonText = "talent_add_title".ToLocalized("[특성 추가]");
                res.ButtonClicked = () =>
                {
                    var dialogData = res.CreateSub_AddTalentButton(heroData, data.TableData, DialogType.TalentAdd);
                    Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
                };
            }
            return res;
        }

        /// <summary>
        /// Builds the add-talent confirm dialog. Title and question are localized with empty
        /// fallbacks, and the question is filled with the localized talent title. The charged cost
        /// is the table's OpenCostType and OpenCostAmount. typeToPop lets one builder close either
        /// the add or the change dialog. Cancel does nothing.
        /// </summary>
        private DialogDataConfirmCost CreateSub_AddTalentButton(HirableHeroData heroData, CSVData.CSVTalent tableData, DialogType typeToPop)
        {
            return new DialogDataConfirmCost("talent_add_title".ToLocalized(string.Empty),
                    string.Format("talent_add_query".ToLocalized(string.Empty), tableData.StrTitle.ToLocalized(string.Empty)),
                    tableData.OpenCostType, tableData.OpenCostAmount,
                    () =>
                    {
                        // Just click the ok button
                        APIHelper.UpdateTalent(heroData.Id, tableData.Id, (json) =>
                        {
                            // The response becomes a new TalentData marked selected. Player
                            // currencies are updated from the same JSON before the talent is
                            // overwritten. This slot's HasEnoughCost is then rechecked against the
                            // new talent's enchant cost.
                            TalentData newTalentData = new TalentData(json, isSelected: true);

                            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.UpdateCostWithServer(json);
                            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.OverwriteTalent(newTalentData);
                            UpdateButtonActivity(newTalentData.GetCostType(), newTalentData.GetTalentEnchantCost());
                            heroData.SetTalent();

                            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(typeToPop);
                            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.OpenTalent();
                        });
                    },
                    () =>
                    {
                    });
        }

        /// <summary>
        /// Same flow as the add dialog, but it charges the fixed change cost and always pops the
        /// TalentChange dialog.
        /// </summary>
        private DialogDataConfirmCost CreateSub_ChangeTalentDialog(HirableHeroData heroData, CSVData.CSVTalent talentTableData)
        {
            return new DialogDataConfirmCost("talent_change_title".ToLocalized(string.Empty),
                    string.Format("talent_change_query".ToLocalized(string.Empty), talentTableData.StrTitle.ToLocalized(string.Empty)),
                    ConstantValue.ChangeTalentCostType, ConstantValue.ChangeTalentCostValue,
                    () =>
                    {
                        // Just click the ok button
                        APIHelper.UpdateTalent(heroData.Id, talentTableData.Id, (json) =>
                        {
                            TalentData newTalentData = new TalentData(json, isSelected: true);

                            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.UpdateCostWithServer(json);
                            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.OverwriteTalent(newTalentData);
                            UpdateButtonActivity(newTalentData.GetCostType(), newTalentData.GetTalentEnchantCost());
                            heroData.SetTalent();

                            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.TalentChange);
                            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.OpenTalent();
                        });
                    },
                    () =>
                    {
                    });
        }

        /// <summary>
        /// Only sets HasEnoughCost. IsButtonActive is left unchanged.
        /// </summary>
        private void UpdateButtonActivity(COST_TYPE type, double value)
        {
            if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CheckCurrency(type, value))
            {
                HasEnoughCost = true;
            }
            else
            {
                HasEnoughCost = false;
            }
        }

        /// <summary>
        /// Entry point for the bound button. It runs whichever closure the factory stored.
        /// </summary>
        public void SubmitMessage()
        {
            ButtonClicked();
        }
        #endregion
    }
}
