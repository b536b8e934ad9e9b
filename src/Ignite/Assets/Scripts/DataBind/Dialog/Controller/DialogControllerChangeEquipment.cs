/*
 * Dialog controller that takes all its behaviour from the base class, bound to
 * DialogEquipmentChangeContext.
 */
using Ignite.DataBind.Dialog;
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerChangeEquipment : DialogControllerWithContext<DialogEquipmentChangeContext>
{
}
