/// <summary>
/// Dialog data of type ShowAccountVerifyingCode whose constructor resolves the localized EmptyText,
/// falling back to Temp.
/// </summary>
public class DialogDataShowAccountVerifyingCode : DialogData
{
    public string EmptyText { get; private set; }

    public DialogDataShowAccountVerifyingCode() : base(DialogType.ShowAccountVerifyingCode)
    {
        this.EmptyText = LanguageManagerExtension.ToLocalized("generate_popup_text_box", "Temp");
    }
}
