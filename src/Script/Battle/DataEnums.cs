// Names of data states. Callers compare them with the states of PlayerData, so each is one of those values.
public static class DataEnums
{
	// Progress of a mission (a quest of PlayerData.Quests).
	public static class _eMissionProgressState
	{
		// Not started yet: the quest is still closed and can be opened.
		public const PlayerData.Quest.STATE _READY = PlayerData.Quest.STATE.CLOSED;
	}
}
