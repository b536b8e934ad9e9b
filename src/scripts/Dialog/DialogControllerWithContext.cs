using Slash.Unity.DataBind.Core.Presentation;

// A dialog whose view is bound to a DialogContext: the controller makes the context once and holds it in the
// ContextHolder of the dialog's object, where the view's bindings and commands find it. Build hands the context the data
// (UpdateData, then OnBuild, so that a context can tell a first build from a repeated one by IsAreadyBuild), and closing
// the dialog closes the context.
public class DialogControllerWithContext<TContext> : DialogController
	where TContext : DialogContext, new()
{
	private TContext _context;

	protected override void Awake()
	{
		base.Awake();

		_context = new TContext();

		ContextHolder holder = GetComponent<ContextHolder>();
		if (holder == null)
		{
			holder = gameObject.AddComponent<ContextHolder>();
		}
		holder.Context = _context;
	}

	public override void Build(DialogData data)
	{
		_context.UpdateData(data);
		_context.OnBuild();
	}

	public override void OnClose()
	{
		base.OnClose();
		_context.OnClose();
	}
}
