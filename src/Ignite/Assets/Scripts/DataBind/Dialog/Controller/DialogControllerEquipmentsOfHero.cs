/*
 * Dialog controller that takes all its behaviour from the base class, bound to
 * DialogEquipmentOfHeroContext.
 */
using Ignite.DataBind.Dialog;
using UnityEngine;

public class DialogControllerEquipmentsOfHero : DialogControllerWithContext<DialogEquipmentOfHeroContext>
{
}
