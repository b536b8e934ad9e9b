/*
 * Chooses which mode DialogControllerInputField shows and holds the caller's JSON callbacks.
 * Success receives the server response. Failure receives the response, or null for local nickname
 * validation errors. The failure callback defaults to null.
 */
using System;
using Boomlagoon.JSON;

public class DialogDataInputField : DialogData
{
    public InputFieldType InputType { get; private set; }
    public Action<JSONObject> OnSuccessCallBack { get; private set; }
    public Action<JSONObject> OnFailedCallBack { get; private set; }

    public enum InputFieldType
    {
        CouponInput = 0,
        NickNameInput,
        AcountVerifyingCodeInput,
    }
    public DialogDataInputField(InputFieldType type, Action<JSONObject> success, Action<JSONObject> fail = null) : base(DialogType.InputField)
    {
        InputType = type;
        OnSuccessCallBack = success;
        OnFailedCallBack = fail;
    }
}
