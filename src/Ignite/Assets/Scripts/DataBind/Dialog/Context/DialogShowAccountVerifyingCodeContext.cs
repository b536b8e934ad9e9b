/*
 * Shows an account verifying code fetched from the server and lets the player copy it through a
 * static method on an Android Java class. UpdateData sets the localized texts and the placeholder
 * and creates the Java class handle. GetCodeCallback requests the code through APIHelper and, on
 * success, stores it, shows it and swaps which button is interactable. CopyCodeCallback passes the
 * shown code to the class's static CopyToClipboard, so UpdateData must run before copying.
 */
namespace Ignite.DataBind.Dialog
{
    using Boomlagoon.JSON;
    using Slash.Unity.DataBind.Core.Data;
    using UnityEngine;

    public class DialogShowAccountVerifyingCodeContext : DialogContext<DialogDataShowAccountVerifyingCode>
    {
        private readonly Property<string> titleTextProperty = new Property<string>();

        private readonly Property<string> descTextProperty = new Property<string>();

        private readonly Property<string> accountVerifyingCodeProperty = new Property<string>();

        private readonly Property<string> copyButtonTextProperty = new Property<string>();

        private readonly Property<string> getButtonTextProperty = new Property<string>();

        private readonly Property<bool> copyButtonInteractableProperty = new Property<bool>();

        private readonly Property<bool> getCodeButtonInteractableProperty = new Property<bool>();

        /// <summary>
        /// Hold a fetched code across UpdateData calls, so a reopened dialog shows the code instead
        /// of the placeholder.
        /// </summary>
        private bool isGetKey;
        private string key;
        private AndroidJavaClass ignitePlugin;

        #region Setter/Getter

        public string TitleText
        {
            get { return this.titleTextProperty.Value; }
            private set { this.titleTextProperty.Value = value; }
        }

        public string DescText
        {
            get { return this.descTextProperty.Value; }
            private set { this.descTextProperty.Value = value; }
        }

        public string AccountVerifyingCode
        {
            get { return this.accountVerifyingCodeProperty.Value; }
            private set { this.accountVerifyingCodeProperty.Value = value; }
        }

        public string CopyButtonText
        {
            get { return this.copyButtonTextProperty.Value; }
            private set { this.copyButtonTextProperty.Value = value; }
        }

        public string GetButtonText
        {
            get { return this.getButtonTextProperty.Value; }
            private set { this.getButtonTextProperty.Value = value; }
        }

        public bool CopyButtonInteractable
        {
            get { return this.copyButtonInteractableProperty.Value; }
            private set { this.copyButtonInteractableProperty.Value = value; }
        }

        public bool GetCodeButtonInteractable
        {
            get { return this.getCodeButtonInteractableProperty.Value; }
            private set { this.getCodeButtonInteractableProperty.Value = value; }
        }
        #endregion

        public override void UpdateData(DialogDataShowAccountVerifyingCode data)
        {
            // A new class handle is created on each update; CopyCodeCallback calls through
            // whichever handle was created last.
            this.ignitePlugin = new AndroidJavaClass("com.ignite.igniteplugin.MainActivity");

            this.TitleText = LanguageManagerExtension.ToLocalized("generate_popup_title", "Temp");
            this.DescText = LanguageManagerExtension.ToLocalized("generate_popup_desc", "Temp");
            this.AccountVerifyingCode = data.EmptyText;
            this.CopyButtonText = LanguageManagerExtension.ToLocalized("generate_popup_copy", "Temp");
            this.GetButtonText = LanguageManagerExtension.ToLocalized("generate_popup_get_key", "Temp");

            // With a stored code only the shown text changes. The button states are set only on
            // the first path, where the copy button is off and the get button is on.
            if (this.isGetKey)
            {
                AccountVerifyingCode = this.key;
            }
            else
            {
            this.CopyButtonInteractable = false;
            this.GetCodeButtonInteractable = true;
            }
        }

        public void GetCodeCallback()
        {
            APIHelper.GetAccountVerifyingCode((JSONObject data) => 
            {
                // A true runtimeout flag pushes a failure alert and returns before anything is
                // stored, so the get button stays enabled for another try.
                bool isRuntimeout = data.GetBoolean("runtimeout");

                if (isRuntimeout)
                {
                    // 실패하면 팝업알림 띄우고 리턴
                    DialogDataAlert dialogData = new DialogDataAlert(
                        LanguageManagerExtension.ToLocalized("fail_code_popup_title", string.Empty),
                        LanguageManagerExtension.ToLocalized("fail_code_popup_desc", string.Empty), 
                        null);

                    Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);

                    return;
                }

                string code = data.GetString("code");

                // An empty code is logged and ignored, leaving the buttons and the shown text as
                // they were.
                if (string.IsNullOrEmpty(code))
                {
                    Debug.LogError("Code is Empty");

                    return;
                }

                // Stored before the UI update so a later UpdateData can show the code again.
                this.isGetKey = true;
                this.key = code;

                this.AccountVerifyingCode = code;
                this.GetCodeButtonInteractable = false;
                this.CopyButtonInteractable = true;
            }, null);
        }

        public void CopyCodeCallback()
        {
            UISoundController.Play(UISoundType.Button);

            // Checks the bound display text rather than the stored key, so it copies whatever the
            // dialog currently shows.
            if (string.IsNullOrEmpty(this.AccountVerifyingCode))
            {
                Debug.LogError("Code is Empty");

                return;
            }

            this.ignitePlugin.CallStatic("CopyToClipboard", this.AccountVerifyingCode);
        }

        public void CloseButtonCallback()
        {
            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ShowAccountVerifyingCode);
        }
    }
}
