/*
 * Drives the equipment enchant dialog. It loads the item from player data and shows the current
 * and next-grade stats, the success rate and the required materials. Enchants run either once per
 * button press or in a repeating auto loop. Every enchant goes through EquipmentService.Enchant,
 * whose callback starts DoEnchantEffect on the shared Coroutiner, and ShowResult runs only after
 * that effect ends. ShowMain is the one place that recomputes IsNotMaxGrade and CanEnchant, so the
 * auto loop depends on it being called after each result; it also closes the dialog once the item
 * reaches its maximum enchant level.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using Ignite.DataBind.Data;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;
using UnityEngine.EventSystems;


namespace Ignite.DataBind.Dialog
{
    public class DialogEquipmenEnchantContext : DialogContext<DialogDataEquipmentEnchant>
    {
        #region Property

        private readonly Property<bool>		                                isShowMainProperty      = new Property<bool>();
        private readonly Property<EquipmentItemContext>		                equipmentProperty       = new Property<EquipmentItemContext>();
        private readonly Collection<MaterialItemContext>	                enchantMaterials        = new Collection<MaterialItemContext>();
        private readonly Property<string>			                        nextGradeStatProperty   = new Property<string>();
        private readonly Property<string>			                        enchantProbProperty     = new Property<string>();
        private readonly Property<bool>				                        canEnchantProperty      = new Property<bool>();
        private readonly Property<bool>				                        isSucceedProperty       = new Property<bool>();
        /// <summary>
        /// True while the AutoEnchant coroutine runs. It is set at the start and end of that
        /// coroutine and cleared again when the player cancels.
        /// </summary>
        private readonly Property<bool>                                     isAutoEnchantProperty   = new Property<bool>();
        private readonly Property<bool>                                     IsNotMaxGradeProperty   = new Property<bool>();
        private readonly Property<bool>                                     showEnchantEffectProperty = new Property<bool>();
        private readonly Property<bool>                                     showSuccessEffectProperty = new Property<bool>();


        public bool IsShowMain
        {
            get 
            {
                return isShowMainProperty.Value;
            }
            private set 
            {
                isShowMainProperty.Value = value;
            }
        }

        public EquipmentItemContext Equipment
        {
            get 
            {
                return equipmentProperty.Value;
            }
            private set 
            {
                equipmentProperty.Value = value;
            }
        }

        public Collection<MaterialItemContext> EnchantMaterials
        {
            get 
            {
                return this.enchantMaterials;
            }
        }

        public string NextGradeStat
        {
            get 
            {
                return nextGradeStatProperty.Value;
            }
            private set 
            {
                nextGradeStatProperty.Value = value;
            }
        }

        public string EnchantProb
        {
            get 
            {
                return enchantProbProperty.Value;
            }
            private set 
            {
                enchantProbProperty.Value = value;
            }
        }

        public bool CanEnchant
        {
            get 
            {
                return canEnchantProperty.Value;
            }
            private set 
            {
                canEnchantProperty.Value = value;
            }
        }

        public bool IsSucceed
        {
            get 
            {
                return isSucceedProperty.Value;
            }
            private set 
            {
                isSucceedProperty.Value = value;
            }
        }

        public bool IsAutoEnchant
        {
            get 
            {
                return isAutoEnchantProperty.Value;
            }
            private set 
            {
                isAutoEnchantProperty.Value = value;
            }
        }

        public bool IsNotMaxGrade
        {
            get 
            {
                return IsNotMaxGradeProperty.Value;
            }
            private set 
            {
                IsNotMaxGradeProperty.Value = value;
            }
        }

        public bool ShowEnchantEffect
        {
            get 
            {
                return showEnchantEffectProperty.Value;
            }
            private set 
            {
                showEnchantEffectProperty.Value = value;
            }
        }

        public bool ShowSuccessEffect
        {
            get 
            {
                return showSuccessEffectProperty.Value;
            }
            private set 
            {
                showSuccessEffectProperty.Value = value;
            }
        }

        #endregion



        /// <summary>
        /// The item being enchanted. UpdateData looks it up by ID and every enchant call reuses it,
        /// so UpdateData must run before any button handler.
        /// </summary>
        private EquipmentData equipmentData;
        /// <summary>
        /// Handle of the running auto-enchant loop, kept so the cancel button can stop it.
        /// </summary>
        private Coroutine autoEnchantCoroutine;

        public override void UpdateData(DialogDataEquipmentEnchant data)
        {
            this.equipmentData = MainGameManager.Instance.PlayerData.GetEquipmentDataByID(data.ID);
            this.ShowMain();
        }



        private void ShowMain()
        {
            // Recomputed on every call. For example, if an enchant takes the item from level 9 to
            // a limit of 10, the next call pops the dialog instead of showing the main view.
            this.IsNotMaxGrade = this.equipmentData.EnchantLevel < this.equipmentData.EnchantLevelMaximumLimit;
            if (this.IsNotMaxGrade == false)
            {
                DialogManager.Instance.PopTargetedDialog(DialogType.EquipmentEnchantPopUp);
                return;
            }

            this.IsShowMain = true;

            this.Equipment = new EquipmentItemContext(this.equipmentData, EquipmentItemContext.StatsPrintType.None);
            this.NextGradeStat = GetNextGradeString(this.equipmentData, "\n");

            this.EnchantProb = string.Format("{0}%", this.equipmentData.EnchantTableData.EnchantSuccessRate);

            // Rebuilt from the table each time, so no entries from the previous showing remain.
            this.EnchantMaterials.Clear();
            foreach (var kv in this.equipmentData.EnchantTableData.NeedMaterials)
            {
                MaterialData materialData = new MaterialData(kv.Key, 0, -1);
                this.EnchantMaterials.Add(new MaterialItemContext(materialData, kv.Value));
            }

            // All returns true for an empty material table, so an item that needs no materials
            // counts as enchantable here.
            this.CanEnchant = this.EnchantMaterials.All(m => m.IsEnough);
        }

        private void ShowResult(bool succeed)
        {
            // Switches to the result panel and rebuilds the equipment context from equipmentData,
            // so the panel shows the item as it stands after the call.
            this.IsShowMain = false;
            this.IsSucceed = succeed;
            this.Equipment = new EquipmentItemContext(this.equipmentData, EquipmentItemContext.StatsPrintType.None);

			// The hero detail equipment tab is refreshed only when an object with that name exists
			// in the scene.
			if (GameObject.Find("HeroDetailTab_Equipment") != null)
			{
				GameObject.Find("HeroDetailTab_Equipment").GetComponent<HeroDetailEquip>().RefreshValue();	
			}
        }

        /// <summary>
        /// Builds one line per basic ability type and joins the lines with the separator. For
        /// example, two types with separator "\n" give two lines and no trailing newline.
        /// </summary>
        private string GetNextGradeString(EquipmentData data, string separator)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.tableData.BasicAbilityType.Length; i++)
            {
                string type = data.tableData.BasicAbilityType[i].ToString().ToLower().ToLocalized();
                double curValue = data.GetTotalValue(i);
                double NextValue = data.GetTotalValue(i, data.EnchantLevel + 1);

                // Each line holds the localized type name, the current total, an arrow and the
                // next-level total in green, both totals to two decimals, then the separator.
                sb = sb.Append(string.Format("{0} {1:f2}% ▷ <color=#00b050>{2:f2}%</color>{3}", type, curValue, NextValue, separator));
            }

            // Removes the separator after the last line. The length check keeps an item with no
            // ability types from removing characters from an empty builder.
            if (sb.Length > 0)
            {
                sb = sb.Remove(sb.Length - separator.Length, separator.Length);
            }

            return sb.ToString();
        }

        private IEnumerator DoEnchantEffect(bool success, Action endCallback)
        {
            // Input is blocked through the scene's EventSystem for the whole effect, so no button
            // can start another enchant during the animation.
            var eventSystem = UnityEngine.Object.FindObjectOfType<EventSystem>();
            eventSystem.enabled = false;

            this.ShowEnchantEffect  = true;

            // The enchant effect plays for 1.5 seconds; a success adds another second for the
            // success effect.
            yield return new WaitForSeconds(1.5f);

            this.ShowEnchantEffect  = false;

            if (success)
            {
                this.ShowSuccessEffect  = true;

                yield return new WaitForSeconds(1f);

                this.ShowSuccessEffect  = false;
            }

            // The callback runs before input is enabled again, so ShowResult updates the view
            // while clicks are still blocked.
            if (endCallback != null)
            {
                endCallback();
            }

            eventSystem.enabled = true;
        }

        private IEnumerator AutoEnchant()
        {
            this.IsAutoEnchant = true;
            // Set by the effect's end callback. The loop polls this flag every frame because the
            // service call and the effect finish asynchronously, and it keeps waiting until the
            // callback has run.
            bool isEnchnatEnded = false;

            // ShowMain refreshes both conditions at the end of each pass, so the loop stops once
            // materials run out or the maximum level is reached.
            while(this.CanEnchant && this.IsNotMaxGrade)
            {
                isEnchnatEnded = false;
                EquipmentService.Enchant(this.equipmentData.ID, (success) => {
                    Singleton.MonoBehaviour<Coroutiner>.Instance.StartCoroutine(DoEnchantEffect(success, () => {
                        this.ShowResult(success);
                        isEnchnatEnded = true;
                    }));
                });


                while(isEnchnatEnded == false)
                {
                    yield return null;
                }

                // Leaves the result on screen for one second before switching back to the main
                // view.
                yield return new WaitForSeconds(1f);

                this.ShowMain();
            }

        
            this.IsAutoEnchant = false;
        }


        public void OnCloseButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);
            DialogManager.Instance.PopTargetedDialog(DialogType.EquipmentEnchantPopUp);
        }

        public void OnCancelAutoButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);
            // Only the loop is stopped. An effect coroutine that has already started is a separate
            // coroutine, so it runs to its end and still calls ShowResult.
            Singleton.MonoBehaviour<Coroutiner>.Instance.StopCoroutine(this.autoEnchantCoroutine);
            this.ShowMain();
            this.IsAutoEnchant  = false;
        }

        public void OnConfirmButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);
            this.ShowMain();
        }

        public void OnAutoEnchantButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            var data = new DialogDataConfirm("str_auto_enchant".ToLocalized(), "confirm_item_auto_enchant_popup".ToLocalized(), () => {
                // The loop starts only after the player accepts the confirmation dialog.
                this.autoEnchantCoroutine = Singleton.MonoBehaviour<Coroutiner>.Instance.StartCoroutine(this.AutoEnchant());
            });

            DialogManager.Instance.PushFirst(data);
        }

        public void OnEnchantButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            // A single enchant shows its result after the effect. The main view returns only when
            // the confirm button is pressed.
            EquipmentService.Enchant(this.equipmentData.ID, success =>            
            {
                Singleton.MonoBehaviour<Coroutiner>.Instance.StartCoroutine(DoEnchantEffect(success, () => {
                    this.ShowResult(success);
                }));
            });
        }
    }
}
