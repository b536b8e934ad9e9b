// The dialogs that DialogManager can open; each DialogData names its own, and DialogManager builds the controller that
// belongs to it (see DialogManager's table).
public enum DialogType
{
	// messages and questions
	Alert,
	Confirm,
	ConfirmCost,
	FadeAlert,
	InputField,
	ImageView,
	InGameLoading,
	EffectFadeIO,
	CutsceneEvent,
	OverlayTutorial,
	ScreenSaverPopUp,
	OfflineSituationPopup,
	Tip,

	// account and settings
	Option,
	ChangeLanguage,
	ChangeServer,
	AccountLinkage,
	SelectAccount,
	ShowAccountVerifyingCode,
	MyInfo,
	RegistRecommender,
	ShowRecommenderCode,
	ShareToSNS,

	// rewards, attendance, achievements
	Reward,
	AngelReward,
	DailyAttendance,
	Achievement,
	MailBox,
	MailDetail,
	PackageItemInfo,

	// heroes and party
	HeroDetail,
	Evolve,
	MaxGradeHero,
	AddPartyMember,
	OrganizeParty,
	PartyInfo,
	PlayerSkillInfo,
	TalentAdd,
	TalentChange,
	Rebirth,
	RebirthAnimation,

	// items
	ItemSelect,
	EquipmentInfoPopUp,
	EquipmentEnchantPopUp,
	EquipmentComposePopUp,
	EquipmentAdvancedComposePopUp,
	EquipmentReforge,
	EquipmentShowOption,
	EquipmentAutoDismantleOption,
	EquipmentsOfHero,
	ChangeEquipment,
	DismantlePopUp,
	MaterialInfoPopUp,
	ConsumableInfoPopUp,

	// artifacts
	ArtifactBuy,
	ArtifactDetailPopUp,
	ArtifactDestroyPopUp,

	// quests, dungeon, adventure
	QuestDetailPopUp,
	Dungeon,
	DungeonCaution,
	AdventureInfo,
	AdventureDispatch,
	AdventureReward,

	// league
	LeagueBattle,
	SelectedLeagueInfo,
	ShowLeagueBattleResult,
	ShowLeagueHistory,
	ShowLeagueRanking,
	ShowLeagueReward,

	// guild
	GuildMain,
	GuildList,
	GuildCreate,
	GuildDetail,
	GuildChat,
	GuildMarkChange,
	GuildAttendInformation,
	GuildChangePosition,
	GuildJoininMemberManage,
	GuildSignupMemberDetail,
	GuildArtifactDetail,
}
