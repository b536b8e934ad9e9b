/// <summary>
/// Data for the player skill info dialog; it carries only its dialog type.
/// </summary>
public class DialogDataPlayerSkillInfo : DialogData
{
    public DialogDataPlayerSkillInfo() : base(DialogType.PlayerSkillInfo)
    {
    }
}
