/*
 * Dialog controller that takes all its behaviour from the base class, bound to
 * DialogEquipmentShowOptionContext.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerEquipmentShowOption : DialogControllerWithContext<DialogEquipmentShowOptionContext>
{
}
