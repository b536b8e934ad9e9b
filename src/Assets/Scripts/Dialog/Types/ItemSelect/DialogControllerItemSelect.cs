/*
 * An item selection dialog whose behavior comes entirely from the generic context base class,
 * using DialogItemSelectContext.
 */
using Ignite.DataBind.Dialog;
using UnityEngine;
public class DialogControllerItemSelect : DialogControllerWithContext<DialogItemSelectContext>
{

}
