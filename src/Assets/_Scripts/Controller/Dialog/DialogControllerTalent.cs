/*
 * Talent add and talent change dialog controllers, both driven by their context-bound bases.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerTalentAdd : DialogControllerWithContext<DialogTalentAddContext>
{
}

public class DialogControllerTalentChange : DialogControllerWithContext<DialogTalentChangeContext>
{

}
