/*
 * Runs one input dialog in three modes: coupon code, nickname, or account verification code. Build
 * passes the mode to SetField, which empties the field, removes old listeners, and wires the
 * handlers and localized labels for that mode. Submit handlers send the text through APIHelper.
 * Results appear as alert or reward dialogs pushed to the front. For coupons, the Enter path uses
 * this class's own result handlers, while the button path uses the caller's callbacks from Data.
 */
using Boomlagoon.JSON;

using UnityEngine;
using UnityEngine.UI;

using System.Text.RegularExpressions;

public class DialogControllerInputField : DialogController
{
    public DialogDataInputField Data { get; private set; }

    public Text TitleText;
    public Text ContentsDescriptionText;
    public Text ConfirmButtonText;
    public Text InputFieldPlaceHolderText;
    public InputField InputText;

    public Button ConfirmButton;

    public override void Build(DialogData data)
    {
        // Data of the wrong type returns silently and leaves the previous Data in place.
        if (data.Type != DialogType.InputField)
            return;

        Data = data as DialogDataInputField;
        SetField(Data.InputType);
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    public void SetField(DialogDataInputField.InputFieldType type)
    {
        InputText.text = string.Empty;

        // The same controller is rebuilt for every mode, so old listeners must go first. Otherwise
        // a coupon handler would still fire inside a later nickname dialog.
        InputText.onEndEdit.RemoveAllListeners();
        ConfirmButton.onClick.RemoveAllListeners();

        switch (type)
        {
            case DialogDataInputField.InputFieldType.CouponInput:
                
                InputText.ActivateInputField();
                
                InputText.characterLimit = ConstantValue.CouponInputCharacterCountMaximum;

                InputText.onEndEdit.AddListener(OnEndCouponType);

                ConfirmButton.onClick.AddListener(OnClickCouponConfirm);

                TitleText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("coupon_input_title");

                ContentsDescriptionText.text = LanguageManagerExtension.ToLocalized("coupon_input_desc", string.Empty);

                InputFieldPlaceHolderText.text = LanguageManagerExtension.ToLocalized("coupon_input_place_holder", string.Empty);

                ConfirmButtonText.text = LanguageManagerExtension.ToLocalized("confirm", string.Empty);

                break;

            case DialogDataInputField.InputFieldType.NickNameInput:

                InputText.ActivateInputField();

                // Nickname mode reuses the coupon character cap. The configured nickname bounds
                // are checked only on confirm.
                InputText.characterLimit = ConstantValue.CouponInputCharacterCountMaximum;

                InputText.onEndEdit.AddListener(OnEndNickNameType);

                ConfirmButton.onClick.AddListener(OnClickNickNameConfirm);

                TitleText.text = LanguageManagerExtension.ToLocalized("nickname_input_title", string.Empty);

                ContentsDescriptionText.text = LanguageManagerExtension.ToLocalized("nickname_input_desc", string.Empty);

                InputFieldPlaceHolderText.text = LanguageManagerExtension.ToLocalized("nickname_input_place_holder", string.Empty);

                ConfirmButtonText.text = LanguageManagerExtension.ToLocalized("confirm", string.Empty);

                break;

            // This mode registers no end-edit listener, so only the confirm button submits, with a
            // limit of 12 characters.
            case DialogDataInputField.InputFieldType.AcountVerifyingCodeInput:
                InputText.ActivateInputField();
                InputText.characterLimit = 12;
                ConfirmButton.onClick.AddListener(OnClickApplyVerifyingCodeConfirm);
                TitleText.text = LanguageManagerExtension.ToLocalized("key_input_popup_title", string.Empty);
                ContentsDescriptionText.text = LanguageManagerExtension.ToLocalized("key_input_popup_desc", string.Empty);
                InputFieldPlaceHolderText.text = LanguageManagerExtension.ToLocalized("key_input_popup_text_box", string.Empty);
                ConfirmButtonText.text = LanguageManagerExtension.ToLocalized("key_input_popup_link", string.Empty);
                break;
        }

    }

    public void OnEndCouponType(string content)
    {
        // onEndEdit can fire on cancel or focus loss. A submit happens only when editing was not
        // canceled, the text is non-empty and the field still reports focus.
        if (InputText.wasCanceled == true || InputText.text.Length == 0 || InputText.isFocused == false)
            return;

        // The request uses this class's handlers, not Data's callbacks, and the dialog pops at
        // once without waiting for the response.
        APIHelper.CouponUse(content, OnSuccessCouponInput, OnFailedCouponInput);

        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.InputField);
    }
    
    /// <summary>
    /// In nickname mode, ending an edit does nothing; only the confirm button submits.
    /// </summary>
    public void OnEndNickNameType(string content)
    {
    }

    public void OnEndAcountVerifyingCode(string content)
    {

    }

    public void OnClickNickNameConfirm()
    {
        UISoundController.Play(UISoundType.Button);

        string nickName = InputText.text.Trim();
        // Surrounding whitespace is trimmed first, then every character sequence matched by _regEx
        // is removed.
        nickName = _regEx.Replace(nickName, string.Empty);

        // The configured byte limits are halved into character bounds; for example, 4 and 24 bytes
        // allow 2 to 12 characters. Length below counts UTF-16 code units.
        int minNickNameLength = Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("nickname_byte_min") / 2;
        int maxNickNameLength = Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("nickname_byte_max") / 2;

        if (string.IsNullOrEmpty(nickName))
        {
            // An empty name after trimming and stripping shows an alert. Dismissing it reports
            // failure to the caller with null JSON.
            var message = LanguageManagerExtension.ToLocalized("nickname_input_place_holder", "[Empy Nickname Not Allowed]");
            var dialogData = new DialogDataAlert(string.Empty, message, () =>
            {
                Data.OnFailedCallBack(null);
            });

            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
            return;
        }

        var length = nickName.Length;

        if (length < minNickNameLength || length > maxNickNameLength)
        {
            var message = LanguageManagerExtension.ToLocalized("nickname_length_invalid", "[Empy Nickname Not Allowed]");
            var dialogData = new DialogDataAlert(string.Empty, message, () =>
            {
                Data.OnFailedCallBack(null);
            });

            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
            return;
        }

        // The dialog stays open during the request and is popped only on success, so the user can
        // edit and retry after a failure.
        APIHelper.ChangeNickName(nickName, (JSONObject json) =>
        {
            Data.OnSuccessCallBack(json);

            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.InputField);

        }, (JSONObject json) =>
        {
            // The failure alert and failure callback run only when the response has no "message"
            // key. If it has one, nothing happens here.
            if (json.ContainsKey("message") == false)
            {
                var message = LanguageManagerExtension.ToLocalized("cannot_change_nickname", "[Empy Nickname Not Allowed]");
                var dialogData = new DialogDataAlert(string.Empty, message, () =>
                {
                    Data.OnFailedCallBack(json);
                });

                Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
            }
        });
    }

    public void OnClickCouponConfirm()
    {
        // The button path does not check for empty text, and it hands the caller's callbacks
        // straight to the request.
        if (InputText.wasCanceled == true)
            return;

        APIHelper.CouponUse(InputText.text, Data.OnSuccessCallBack, Data.OnFailedCallBack);

        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.InputField);
    }

    /// <summary>
    /// Matches surrogate pairs with high surrogates D83C to D83E (code points U+1F000 to U+1FBFF,
    /// where most emoji are), pairs with high surrogates DBB8 to DBBA (private-use plane 15), and
    /// the zero-width joiner U+200D.
    /// </summary>
    public static readonly Regex _regEx = new Regex("\\uD83C[\\uDC00-\\uDFFF]|\\uD83D[\\uDC00-\\uDFFF]|\\uD83E[\\uDC00-\\uDFFF]|\\uDBB9[\\uDC00-\\uDFFF]|\\uDBB8[\\uDC00-\\uDFFF]|\\uDBBA[\\uDC00-\\uDFFF]|\\u200D");
    public void OnSuccessCouponInput(JSONObject json)
    {
        if (json.ContainsKey("currency"))
        {
            // Currency from the response is applied before the rewards are read.
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetCurrencyLegacyWay(json["currency"].Obj);
        }

        // Reading "result" assumes the success response always contains that key.
        JSONObject result = json["result"].Obj;

        var rewardStructs = Singleton.MonoBehaviour<MainGameManager>.Instance.GetReward(result);

        // The reward dialog uses closeTime 0 and shows no effect.
        DialogDataReward dialog = new DialogDataReward(rewardReasonKey: "coupon_reward", rewards: rewardStructs.ToArray(), closeTime: 0, showingEffect: DialogDataReward.Effect.NONE);
        
        Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
    }

    public void OnFailedCouponInput(JSONObject json)
    {
        // Every coupon failure shows the same localized title and text, whatever the response
        // contains.
        var dialogData = new DialogDataAlert(
            Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("wrong_coupon_code"),
            Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("wrong_coupon_code_desc"),
            null
            );

        Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
    }

    public void OnClickApplyVerifyingCodeConfirm()
    {
        UISoundController.Play(UISoundType.Button);

        if (InputText.wasCanceled == true)
            return;

        APIHelper.ApplyAcountVerifyingCode(InputText.text, OnSuccessVerifyingCode, OnFailVerifyingCode);

        // The dialog pops right away; the verification result comes back later as a new alert.
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.InputField);
    }

    public void OnSuccessVerifyingCode(JSONObject json)
    {
        var newUuid = json.GetString("uuid");

        // A response without a uuid logs an error and stops, leaving the saved preferences
        // untouched.
        if (newUuid == null)
        {
            Debug.LogError("Error : uuid is null");
            return;
        }

        // Every saved preference is wiped before the new uuid is stored. Save after each step
        // writes the change to disk immediately.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

        PlayerPrefs.SetString("uuid", newUuid);
        PlayerPrefs.Save();

        // Synchronization is blocked, and dismissing the alert below quits the application.
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.BlockSynchronization = true;

        var dialog = new DialogDataAlert(LanguageManagerExtension.ToLocalized("success_code_popup_title"), LanguageManagerExtension.ToLocalized("success_code_popup_desc"),
        () =>
        {
            Application.Quit();
        });

        Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
    }

    public void OnFailVerifyingCode(JSONObject json)
    {
        // This alert has no callback. The input dialog is already gone, so the user has to open it
        // again to retry.
        var dialog = new DialogDataAlert(LanguageManagerExtension.ToLocalized("wrong_code_popup_title"), LanguageManagerExtension.ToLocalized("wrong_code_popup_desc"));
        Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
    }

    public void OnClickClose()
    {
        // Closing pops the dialog without calling either of the caller's callbacks.
        UISoundController.Play(UISoundType.Button);

        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.InputField);
    }

}
