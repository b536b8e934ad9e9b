/*
 * Copies a bound Vector2 into a RectTransform's sizeDelta, so the resulting size also depends on
 * its anchors.
 */
using UnityEngine;
using Slash.Unity.DataBind.Foundation.Setters;

[AddComponentMenu("Data Bind/Foundation/Setters/[DB] RectTransform Size Setter")]
public class RectTransformSizeSetter : ComponentSingleSetter< RectTransform,  Vector2 >
{
    protected override void OnValueChanged(Vector2 newValue)
    {
        if(this.Target != null)
        {
            this.Target.sizeDelta = newValue;
        }
    }
}
