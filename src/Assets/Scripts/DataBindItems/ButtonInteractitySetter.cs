/*
 * Drives a UI Button's interactable flag from a bound boolean, and does nothing while no Button
 * target is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Slash.Unity.DataBind.Foundation.Setters;

[AddComponentMenu("Data Bind/Foundation/Setters/[DB] Button Interactivty Setter")]
public class ButtonInteractitySetter : ComponentSingleSetter< Button, bool >
{
    protected override void OnValueChanged( bool isInteractive)
    {
        if (Target)
        {
            Target.interactable = isInteractive;
        }
    }
}
