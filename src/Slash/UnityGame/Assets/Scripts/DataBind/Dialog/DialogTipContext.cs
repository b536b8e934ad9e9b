/*
 * Exposes one tip to the view. Each UpdateData call wraps the tip data and its disable-button flag
 * in a new TipContext, which replaces the previous one.
 */
using Ignite.DataBind.Data;
using Slash.Unity.DataBind.Core.Data;

namespace Ignite.DataBind.Dialog
{
    public class DialogTipContext : DialogContext<DialogDataTip>
    {
        #region Properties

        private readonly Property<TipContext> tipProperty = new Property<TipContext>();

        public TipContext Tip
        {
            get { return this.tipProperty.Value; }
            private set { this.tipProperty.Value = value; }
        }

        #endregion Properties

        public override void UpdateData(DialogDataTip data)
        {
            Tip = new TipContext(data.Data, data.DisableButton);
        }
    }
}
