/*
 * Toggles the bound Image component's enabled flag, hiding or showing its drawing while the
 * GameObject and its children stay active.
 */
using UnityEngine;
using UnityEngine.UI;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.Foundation.Setters;

[AddComponentMenu("Data Bind/Foundation/Setters/[DB] Image Visible Setter")]
public class ImageVisibleSetter : ComponentSingleSetter< Image, bool >
{
    protected override void OnValueChanged(bool visible)
    {
        if (Target)
        {
            Target.enabled = visible;
        }
    }
}
