/*
 * Data provider that yields True or False depending on the bound Check boolean. Awake registers
 * Check so its changes reach UpdateValue, which republishes Value.
 */
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.Core.Utils;
using UnityEngine;

namespace DataBindExt
{
    public abstract class BinaryDataSelectorBase<T> : DataProvider
    {
        public DataBinding Check;
        public T True;
        public T False;

        public override object Value
        {
            get
            {
                // Check is read on every access, so Value always reflects its current state.
                return this.Check.GetValue<bool>() ? (object)this.True : (object)this.False;
            }
        }
        protected void Awake()
        {
            this.AddBinding(Check);
        }

        protected override void UpdateValue()
        {
            this.OnValueChanged(Value);
        }
    }
}
