/*
 * Dialog controller that takes all its behaviour from the base class, bound to
 * DialogEquipmenEnchantContext.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerEquipmentEnchant : DialogControllerWithContext<DialogEquipmenEnchantContext>
{
}
