/*
 * Context-bound controller for advanced equipment composing; it reports the back button as
 * disabled by always returning false.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerEquipmentAdvancedCompose : DialogControllerWithContext
    <DialogEquipmentAdvancedComposeContext>
{
    public override bool IsBackButtonEnabled
    {
        get
        {
            return false;
        }
    }
}
