/// <summary>
/// Carries the league for the league info dialog, plus a ForceRedraw flag that makes an open
/// dialog's Build redraw once.
/// </summary>
public class DialogDataSelectedLeagueInfo : DialogData
{
  public DialogDataSelectedLeagueInfo(League league, bool forceRedraw = false)
      : base(DialogType.SelectedLeagueInfo)
  {
    League = league;
    ForceRedraw = forceRedraw;
  }

  public League League { get; private set; }

  internal bool ForceRedraw { get; set; }
}
