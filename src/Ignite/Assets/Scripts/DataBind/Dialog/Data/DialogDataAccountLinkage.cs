/// <summary>
/// Parameterless dialog data that only tags the dialog as AccountLinkage, the type
/// DialogControllerAccountLinkage.Build checks for.
/// </summary>
public class DialogDataAccountLinkage : DialogData
{
    public DialogDataAccountLinkage() : base(DialogType.AccountLinkage)
    {
    }
}
