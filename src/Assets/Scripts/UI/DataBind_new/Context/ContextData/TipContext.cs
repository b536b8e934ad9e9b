/*
 * Bindable tip line. It holds the tip text from a CSV tip row and a Disable flag. Clicking the
 * text dispatches on the tip's link type: it opens a store URL, opens a coupon input dialog, or
 * switches to the shop tab with only the roulette or only the gem toggle on.
 */
namespace Ignite.DataBind.Data
{
    using Boomlagoon.JSON;
    using Slash.Unity.DataBind.Core.Data;
    using UnityEngine;
    using UnityEngine.UI;

    public class TipContext : Context
    {
        #region Value Fields
        private readonly Property<string> textProperty = new Property<string>();
        private readonly Property<bool> disableProperty = new Property<bool>();
        #endregion

        #region Constructors
        public TipContext(CSVData.TipData data, bool disable) : base()
        {
            // TipData must be set before UpdateData, which reads the text from it.
            TipData = data;
            Disable = disable;
            UpdateData();
        }
        #endregion

        #region Properties
        public string Text
        {
            get { return textProperty.Value; }
            // Text has a public setter, so the shown text can be replaced after construction
            // without touching TipData.
            set { textProperty.Value = value; }
        }

        public bool Disable
        {
            get { return disableProperty.Value; }
            private set { disableProperty.Value = value; }
        }

        public CSVData.TipData TipData { get; private set; }
        #endregion

        #region Update Methods
        private void UpdateData()
        {
            Text = TipData.Text;
        }

        public void OnClickText()
        {
            // NONE and any unlisted link type do nothing.
            switch (TipData.OpenPopup)
            {
                case CSVData.TipData.LinkType.NONE:
                    break;
                case CSVData.TipData.LinkType.OPEN_URL_STORE_IK:
                    OpenGoogleStore();
                    break;
                case CSVData.TipData.LinkType.OPTION_COUPON:
                    OpenDialogCoupon();
                    break;
                case CSVData.TipData.LinkType.SHOP_GACHA:
                    OpenShopGacha();
                    break;
                case CSVData.TipData.LinkType.SHOP_GEM:
                    OpenShopGem();
                    break;
                default:
                    break;
            }
        }

        private void OpenGoogleStore()
        {
            // Hands a fixed market URL to Application.OpenURL, which passes it to the platform to
            // open.
            Application.OpenURL("market://details?id=com.example.game");
        }

        private void OpenDialogCoupon()
        {
            // The callback ignores its JSON argument. It pushes an alert with the localized
            // "cash_item_move_to_mailbox" text and, when the current scene is a
            // GameSceneController, turns on the mailbox new-marker in its top navigation.
            DialogDataInputField dialogData = new DialogDataInputField(DialogDataInputField.InputFieldType.CouponInput,
                (json) =>
                {
                    DialogDataAlert alert = new DialogDataAlert(string.Empty, Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("cash_item_move_to_mailbox"));
                    Singleton.Normal<DialogManager>.Instance.PushFirst(alert);

                    if (SceneController.CurrentSceneController() is GameSceneController)
                    {
                        (SceneController.CurrentSceneController() as GameSceneController).topNavigation.SetMailBoxNewImage(true);
                    }
                });

            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        }

        private void OpenShopGacha()
        {
            // The current scene must be a GameSceneController and the SHOP component must be a
            // UIComponentShopTab, otherwise these direct casts throw InvalidCastException.
            GameSceneController gameSceneController = (GameSceneController)SceneController.CurrentSceneController();
            UIComponentShopTab shopTab = (UIComponentShopTab)gameSceneController.StateController.UIComponentMap[StateController.UIComponentType.SHOP];

            // The toggles are set before the tab change so that only the roulette page is on when
            // the shop opens.
            shopTab.PremiumShopToggle.isOn = false;
            shopTab.GemShopToggle.isOn = false;
            shopTab.itemShopToggle.isOn = false;
            shopTab.RouletteShopToggle.isOn = true;
            shopTab.SpecialShopToggle.isOn = false;

            gameSceneController.StateController.ChangeUITabState(StateController.UIComponentType.SHOP);
        }

        private void OpenShopGem()
        {
            GameSceneController gameSceneController = (GameSceneController)SceneController.CurrentSceneController();
            UIComponentShopTab shopTab = (UIComponentShopTab)gameSceneController.StateController.UIComponentMap[StateController.UIComponentType.SHOP];

            // Same sequence as above, leaving only the gem toggle on.
            shopTab.PremiumShopToggle.isOn = false;
            shopTab.GemShopToggle.isOn = true;
            shopTab.itemShopToggle.isOn = false;
            shopTab.RouletteShopToggle.isOn = false;
            shopTab.SpecialShopToggle.isOn = false;

            gameSceneController.StateController.ChangeUITabState(StateController.UIComponentType.SHOP);
        }
        #endregion
    }
}
