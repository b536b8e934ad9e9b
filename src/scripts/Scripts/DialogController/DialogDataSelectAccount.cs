/*
 * Carries the linked account's JSON and the two actions that the select-account dialog runs after
 * the player confirms.
 */
using System;
using UnityEngine;
using Boomlagoon.JSON;

public class DialogDataSelectAccount : DialogData 
{
    public JSONObject UserDataJson
    {
        get;
        private set;
    }

    public Action OnClickSelectCurrentAcount
    {
        get;
        private set;
    }

    public Action OnClickSelectChosenAcount
    {
        get;
        private set;
    }

    /// <summary>
    /// The prev argument becomes the current-account action and the current argument becomes the
    /// chosen-account action, so the parameter names do not match the property names.
    /// </summary>
    public DialogDataSelectAccount(JSONObject json, Action prev, Action current) : base(DialogType.SelectAccount)
    {
        UserDataJson = json;

        OnClickSelectCurrentAcount = prev;
        OnClickSelectChosenAcount = current;
    }
}
