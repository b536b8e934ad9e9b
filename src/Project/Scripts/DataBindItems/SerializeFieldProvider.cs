/*
 * Base provider that serves its serialized field as the bound value, pushing it to listeners
 * whenever UpdateValue runs.
 */
using UnityEngine;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.Core.Utils;

public abstract class SerializeFieldProvider<T> : DataProvider
{
    [SerializeField]
    public T value;

    public override object Value
    {
        get{ return this.value;}
    }

    protected override void UpdateValue()
    {
        this.OnValueChanged(this.value);
    }
}
