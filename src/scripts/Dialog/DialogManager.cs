using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Opens and closes the game's dialogs, a stack with the most recent one first (CurrentDialog).
// A dialog is made the first time its DialogType opens: the blank prefab "prefabs/dialog/Dialog<Type>" is instantiated
// under the scene's Canvas ("Main/Canvas" in the game scene, else the scene's Canvas) and given the controller that belongs
// to the type (the table below). It is kept in InstantiatedDialogs: closing a dialog calls its OnClose and hides it, and the
// next PushFirst of that type shows and builds the same controller again. One dialog of a type is open at a time; pushing
// an open type builds it again with the new data and brings it to the front.
// The dialogs live in the scene, so a scene change destroys them; they are made again in the next scene.
public class DialogManager : Singleton.Normal<DialogManager>
{
	private const string PrefabPathFormat = "prefabs/dialog/{0}";
	private const string DialogNameFormat = "Dialog{0}";
	private const string GameSceneCanvasPath = "Main/Canvas";

	// The controller class of each dialog: DialogType X is shown by DialogControllerX, except where the names differ.
	private static readonly Dictionary<DialogType, Type> ControllerTypes = new Dictionary<DialogType, Type>
	{
		{ DialogType.Alert, typeof(DialogControllerAlert) },
		{ DialogType.Confirm, typeof(DialogControllerConfirm) },
		{ DialogType.ConfirmCost, typeof(DialogControllerConfirmCost) },
		{ DialogType.FadeAlert, typeof(DialogControllerFadeAlert) },
		{ DialogType.InputField, typeof(DialogControllerInputField) },
		{ DialogType.ImageView, typeof(DialogControllerImageView) },
		{ DialogType.InGameLoading, typeof(DialogControllerInGameLoading) },
		{ DialogType.EffectFadeIO, typeof(DialogControllerEffectFadeIO) },
		{ DialogType.CutsceneEvent, typeof(DialogControllerCutScene) },
		{ DialogType.OverlayTutorial, typeof(DialogControllerOverlayTutorial) },
		{ DialogType.ScreenSaverPopUp, typeof(DialogControllerScreenSaverPopUp) },
		{ DialogType.OfflineSituationPopup, typeof(DialogControllerOfflineSituationPopup) },
		{ DialogType.Tip, typeof(DialogControllerTip) },

		{ DialogType.Option, typeof(DialogControllerOptionSetting) },
		{ DialogType.ChangeLanguage, typeof(DialogControllerChangeLanguage) },
		{ DialogType.ChangeServer, typeof(DialogControllerChangeServer) },
		{ DialogType.AccountLinkage, typeof(DialogControllerAccountLinkage) },
		{ DialogType.SelectAccount, typeof(DialogControllerSelectAccount) },
		{ DialogType.ShowAccountVerifyingCode, typeof(DialogControllerShowAccountVerifyingCode) },
		{ DialogType.MyInfo, typeof(DialogControllerMyInfo) },
		{ DialogType.RegistRecommender, typeof(DialogControllerRegistRecommender) },
		{ DialogType.ShowRecommenderCode, typeof(DialogControllerShowRecommenderCode) },
		{ DialogType.ShareToSNS, typeof(DialogControllerShareToSNS) },

		{ DialogType.Reward, typeof(DialogControllerReward) },
		{ DialogType.AngelReward, typeof(DialogControllerAngelRewardAdvertisement) },
		{ DialogType.DailyAttendance, typeof(DialogControllerDailyAttendance) },
		{ DialogType.Achievement, typeof(DialogControllerAchievement) },
		{ DialogType.MailBox, typeof(DialogControllerMailBox) },
		{ DialogType.MailDetail, typeof(DialogControllerMailDetail) },
		{ DialogType.PackageItemInfo, typeof(DialogControllerPackageItemInfo) },

		{ DialogType.HeroDetail, typeof(DialogControllerHeroDetail) },
		{ DialogType.Evolve, typeof(DialogControllerEvolve) },
		{ DialogType.MaxGradeHero, typeof(DialogControllerMaxGradeHero) },
		{ DialogType.AddPartyMember, typeof(DialogControllerAddPartyMember) },
		{ DialogType.OrganizeParty, typeof(DialogControllerOrganizeParty) },
		{ DialogType.PartyInfo, typeof(DialogControllerPartyInfo) },
		{ DialogType.PlayerSkillInfo, typeof(DialogControllerPlayerSkillInfo) },
		{ DialogType.TalentAdd, typeof(DialogControllerTalentAdd) },
		{ DialogType.TalentChange, typeof(DialogControllerTalentChange) },
		{ DialogType.Rebirth, typeof(DialogControllerRebirth) },
		{ DialogType.RebirthAnimation, typeof(DialogControllerRebirthAniatmion) },

		{ DialogType.ItemSelect, typeof(DialogControllerItemSelect) },
		{ DialogType.EquipmentInfoPopUp, typeof(DialogControllerEquipmentInfo) },
		{ DialogType.EquipmentEnchantPopUp, typeof(DialogControllerEquipmentEnchant) },
		{ DialogType.EquipmentComposePopUp, typeof(DialogControllerEquipmentCompose) },
		{ DialogType.EquipmentAdvancedComposePopUp, typeof(DialogControllerEquipmentAdvancedCompose) },
		{ DialogType.EquipmentReforge, typeof(DialogControllerEquipmentReforge) },
		{ DialogType.EquipmentShowOption, typeof(DialogControllerEquipmentShowOption) },
		{ DialogType.EquipmentAutoDismantleOption, typeof(DialogControllerEquipmentAutoDismantleOption) },
		{ DialogType.EquipmentsOfHero, typeof(DialogControllerEquipmentsOfHero) },
		{ DialogType.ChangeEquipment, typeof(DialogControllerChangeEquipment) },
		{ DialogType.DismantlePopUp, typeof(DialogControllerDismantle) },
		{ DialogType.MaterialInfoPopUp, typeof(DialogControllerMaterialInfo) },
		{ DialogType.ConsumableInfoPopUp, typeof(DialogControllerConsumableInfo) },

		{ DialogType.ArtifactBuy, typeof(DialogControllerArtifactBuy) },
		{ DialogType.ArtifactDetailPopUp, typeof(DialogControllerArtifactDetailPopUp) },
		{ DialogType.ArtifactDestroyPopUp, typeof(DialogControllerArtifactDestroyPopUp) },

		{ DialogType.QuestDetailPopUp, typeof(DialogControllerQuestDetailPopUp) },
		{ DialogType.Dungeon, typeof(DialogControllerDungeonQuest) },
		{ DialogType.DungeonCaution, typeof(DialogControllerDungeonCaution) },
		{ DialogType.AdventureInfo, typeof(DialogControllerAdventureInfo) },
		{ DialogType.AdventureDispatch, typeof(DialogControllerAdventureDispatch) },
		{ DialogType.AdventureReward, typeof(DialogControllerAdventureReward) },

		{ DialogType.LeagueBattle, typeof(DialogControllerLeagueBattleInfo) },
		{ DialogType.SelectedLeagueInfo, typeof(DialogControllerSelectedLeagueInfo) },
		{ DialogType.ShowLeagueBattleResult, typeof(DialogControllerLeagueBattleResult) },
		{ DialogType.ShowLeagueHistory, typeof(DialogControllerShowLeagueBattleHistory) },
		{ DialogType.ShowLeagueRanking, typeof(DialogControllerLeagueRankingInfo) },
		{ DialogType.ShowLeagueReward, typeof(DialogControllerShowLeagueReward) },

		{ DialogType.GuildMain, typeof(DialogControllerGuildMain) },
		{ DialogType.GuildList, typeof(DialogControllerGuildList) },
		{ DialogType.GuildCreate, typeof(DialogControllerGuildCreate) },
		{ DialogType.GuildDetail, typeof(DialogControllerGuildDetail) },
		{ DialogType.GuildChat, typeof(DialogControllerGuildChat) },
		{ DialogType.GuildMarkChange, typeof(DialogControllerGuildMarkChange) },
		{ DialogType.GuildAttendInformation, typeof(DialogControllerGuildAttendInformation) },
		{ DialogType.GuildChangePosition, typeof(DialogControllerGuildChangePosition) },
		{ DialogType.GuildJoininMemberManage, typeof(DialogControllerGuildJoininMemberManage) },
		{ DialogType.GuildSignupMemberDetail, typeof(DialogControllerGuildSignupMemberDetail) },
		{ DialogType.GuildArtifactDetail, typeof(DialogControllerGuildArtifactDetail) },
	};

	// The open dialogs, the most recent first.
	private readonly List<DialogController> _openDialogs = new List<DialogController>();

	public DialogManager()
	{
		InstantiatedDialogs = new Dictionary<DialogType, DialogController>();
	}

	// Every dialog made in this scene, open or closed, by its type.
	public Dictionary<DialogType, DialogController> InstantiatedDialogs { get; private set; }

	// The most recent open dialog, or null when none is open.
	public DialogController CurrentDialog
	{
		get
		{
			RemoveDestroyedDialogs();
			return _openDialogs.Count > 0 ? _openDialogs[0] : null;
		}
	}

	public bool IsEmpty
	{
		get
		{
			RemoveDestroyedDialogs();
			return _openDialogs.Count == 0;
		}
	}

	// Opens the dialog of the data's type in front of the others (tells the DialogPush observers first), then builds it.
	public void PushFirst(DialogData data)
	{
		if (data == null)
		{
			Debug.LogError("DialogManager.PushFirst: no dialog data");
			return;
		}

		RemoveDestroyedDialogs();
		Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.DialogPush);

		DialogController dialog = GetOrMakeDialog(data.Type);
		if (dialog == null)
		{
			return;
		}

		_openDialogs.Remove(dialog);
		_openDialogs.Insert(0, dialog);
		dialog.transform.SetAsLastSibling();
		dialog.gameObject.SetActive(true);
		dialog.Build(data);
	}

	// Closes the open dialog of each of these types, wherever it is in the stack; a type that isn't open is passed over.
	public void PopTargetedDialog(params DialogType[] types)
	{
		RemoveDestroyedDialogs();
		foreach (DialogType type in types)
		{
			DialogController dialog = FindOpenDialog(type);
			if (dialog != null)
			{
				Close(dialog);
			}
		}
	}

	// Closes the dialog of that type once: a second request for the same dialog (a double tap on its close button, a
	// timer firing after the tap) finds it closed, and PopTargetedDialog passes over a type that isn't open.
	public void PopTargetedDialogOnce(DialogType type)
	{
		PopTargetedDialog(type);
	}

	// Closes every open dialog, the most recent first.
	public void PopAllDialogs()
	{
		RemoveDestroyedDialogs();
		while (_openDialogs.Count > 0)
		{
			Close(_openDialogs[0]);
		}
	}

	// The back button: closes the current dialog unless it is holding or has its back button disabled.
	public void PopWithBackButton()
	{
		DialogController dialog = CurrentDialog;
		if (dialog == null || dialog.IsHolding || !dialog.IsBackButtonEnabled)
		{
			return;
		}
		Close(dialog);
	}

	// Marks the layouts of a dialog (or of every open dialog) for rebuilding, after its content changed size.
	public void RebuildAllLayout(DialogController target = null)
	{
		RemoveDestroyedDialogs();
		List<DialogController> dialogs = new List<DialogController>();
		if (target != null)
		{
			dialogs.Add(target);
		}
		else
		{
			dialogs.AddRange(_openDialogs);
		}

		foreach (DialogController dialog in dialogs)
		{
			foreach (LayoutGroup group in dialog.GetComponentsInChildren<LayoutGroup>(true))
			{
				RectTransform rect = group.transform as RectTransform;
				if (rect != null)
				{
					LayoutRebuilder.MarkLayoutForRebuild(rect);
				}
			}
		}
	}

	// Whether the dialog of that type is open.
	public bool CheckDialogTypeActive(DialogType type)
	{
		RemoveDestroyedDialogs();
		return FindOpenDialog(type) != null;
	}

	// Whether the dialog of that type is open and shown.
	public bool IsActive(DialogType type)
	{
		RemoveDestroyedDialogs();
		DialogController dialog = FindOpenDialog(type);
		return dialog != null && dialog.gameObject.activeSelf;
	}

	private DialogController FindOpenDialog(DialogType type)
	{
		foreach (DialogController dialog in _openDialogs)
		{
			if (dialog.DialogType == type)
			{
				return dialog;
			}
		}
		return null;
	}

	private void Close(DialogController dialog)
	{
		_openDialogs.Remove(dialog);
		dialog.OnClose();

		// OnClose may have opened it again (a callback pushing the same type): then it stays shown.
		if (dialog != null && !_openDialogs.Contains(dialog))
		{
			dialog.gameObject.SetActive(false);
		}
	}

	private DialogController GetOrMakeDialog(DialogType type)
	{
		DialogController dialog;
		if (InstantiatedDialogs.TryGetValue(type, out dialog) && dialog != null)
		{
			return dialog;
		}

		Type controllerType;
		if (!ControllerTypes.TryGetValue(type, out controllerType))
		{
			Debug.LogError("DialogManager: no controller for the dialog " + type);
			return null;
		}

		string name = string.Format(DialogNameFormat, type);
		GameObject prefab = Resources.Load<GameObject>(string.Format(PrefabPathFormat, name));
		if (prefab == null)
		{
			Debug.LogError("DialogManager: no prefab " + string.Format(PrefabPathFormat, name));
			return null;
		}

		GameObject dialogObject = UnityEngine.Object.Instantiate(prefab);
		dialogObject.name = name;
		dialogObject.AddComponent<RectTransform>();
		GameObject canvas = FindCanvas();
		if (canvas != null)
		{
			dialogObject.transform.SetParent(canvas.transform, false);
		}

		// The controller wakes up knowing its type: it is added while the object is off, then the object is shown.
		dialogObject.SetActive(false);
		dialog = null;
		foreach (DialogController own in dialogObject.GetComponents<DialogController>())
		{
			if (own.GetType() == controllerType)
			{
				dialog = own;
			}
		}
		if (dialog == null)
		{
			dialog = dialogObject.AddComponent(controllerType) as DialogController;
		}
		dialog.DialogType = type;
		dialogObject.SetActive(true);

		InstantiatedDialogs[type] = dialog;
		return dialog;
	}

	private static GameObject FindCanvas()
	{
		GameObject canvas = GameObject.Find(GameSceneCanvasPath);
		if (canvas != null)
		{
			return canvas;
		}

		Canvas sceneCanvas = UnityEngine.Object.FindObjectOfType<Canvas>();
		return sceneCanvas != null ? sceneCanvas.gameObject : null;
	}

	// The dialogs of a scene that was left are destroyed with it.
	private void RemoveDestroyedDialogs()
	{
		_openDialogs.RemoveAll(dialog => dialog == null);

		List<DialogType> destroyed = new List<DialogType>();
		foreach (KeyValuePair<DialogType, DialogController> pair in InstantiatedDialogs)
		{
			if (pair.Value == null)
			{
				destroyed.Add(pair.Key);
			}
		}
		foreach (DialogType type in destroyed)
		{
			InstantiatedDialogs.Remove(type);
		}
	}
}
