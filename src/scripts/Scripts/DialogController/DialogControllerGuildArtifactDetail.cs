/*
 * Binds the guild artifact detail dialog to its context type through the generic base.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerGuildArtifactDetail : DialogControllerWithContext<DialogGuildArtifactDetailContext>
{
}
