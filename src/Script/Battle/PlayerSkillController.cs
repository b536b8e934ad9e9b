using System.Collections.Generic;

/// <summary>The player's own skills in battle, one of each PlayerSkill.TYPE, in the order of the types.</summary>
public class PlayerSkillController
{
	public List<PlayerSkill> Skills { get; private set; }

	public int Length
	{
		get { return Skills.Count; }
	}

	public PlayerSkill this[PlayerSkill.TYPE type]
	{
		// This relies on Create adding one skill per type in value order, so TYPE values must run
		// 0, 1, 2… without gaps.
		get { return Skills[(int)type]; }
	}

	private PlayerSkillController()
	{
		Skills = new List<PlayerSkill>();
	}

	public static PlayerSkillController Create()
	{
		PlayerSkillController controller = new PlayerSkillController();
		// Enum.GetValues returns the types sorted by value, which keeps list index equal to
		// (int)type.
		foreach (PlayerSkill.TYPE type in System.Enum.GetValues(typeof(PlayerSkill.TYPE)))
		{
			controller.Skills.Add(new PlayerSkill(type));
		}
		return controller;
	}
}
