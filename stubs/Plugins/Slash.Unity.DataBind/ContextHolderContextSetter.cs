// Stand-in for the Slash data-binding plugin (Slash.Unity.DataBind.Foundation.Setters): the setter that gives a context
// holder the context found at its binding's path, so the objects below it bind to that part (a sub-tab's context, an item
// of a list, the equipment a dialog shows).
using Slash.Unity.DataBind.Core.Presentation;

namespace Slash.Unity.DataBind.Foundation.Setters
{
	public class ContextHolderContextSetter : ComponentSingleSetter<ContextHolder, object>
	{
		// the path is read in the context above the holder that this setter fills
		protected override void OnEnable()
		{
			Data.Init(transform.parent != null ? transform.parent.gameObject : gameObject);
		}

		protected override void OnValueChanged(object newValue)
		{
			Target.Context = newValue;
		}
	}
}
