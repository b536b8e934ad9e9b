/*
 * Quest detail popup controller; all behaviour comes from the generic context-based base class.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerQuestDetailPopUp : DialogControllerWithContext<DialogQuestDetailContext>
{
}
