/*
 * All behavior comes from the base bound to DialogGuildAttendInformationContext.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerGuildAttendInformation : DialogControllerWithContext<DialogGuildAttendInformationContext>
{
}
