/*
 * Dialog data for the language picker; it carries only DialogType.ChangeLanguage.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogDataChangeLanguage : DialogData
{
    public DialogDataChangeLanguage() : base(DialogType.ChangeLanguage)
    {
    }
}
