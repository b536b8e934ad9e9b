/*
 * Picks and schedules the tip dialog shown during play: a server-pushed tip when one matches the
 * player's condition flags, otherwise a random client tip if tips are switched on. Server tips
 * arrive through AddServerTipData and RemoveServerTipData, which keep a raw JSON cache (persisted
 * to PlayerPrefs) and a parsed dictionary keyed by id in step. A working queue is refilled from
 * that dictionary and drained one tip per push. PushTipText waits a configured term and then puts
 * the dialog at the front of the dialog manager. PopTipText closes the current tip and schedules
 * the next, and Initialize loads the timing constants before starting the first tip.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using Boomlagoon.JSON;

public class TipManager : Singleton.MonoBehaviour<TipManager> 
{
	#region Constants
	/// <summary>
	/// Each value is a separate bit so conditions combine with |; NONE is bit 0 rather than zero,
	/// so every condition GetPlayerCondition builds contains it.
	/// </summary>
	[Flags]
	public enum PlayerCondition
	{
		NONE = 1 << 0,
		BEFORE_REBIRTH = 1 << 1,
		AFTER_REBIRTH = 1 << 2,
		LEAGUE = 1 << 3,
		DUNGEON = 1 << 4,
		PAID = 1 << 5,
		NON_PAID = 1 << 6,
		DO_NOT_LINK = 1 << 7,
		MAINTENANCE = 1 << 8,
		BEFORE_REBIRTH_3_TIMES = 1 << 9,
	}
	#endregion

	#region Private
	private readonly string serverTipKey = "server_tip_key";
	private readonly string activeKey = "active_tip_text";

	/// <summary>
	/// Whether client tips are shown; mirrored to PlayerPrefs under activeKey.
	/// </summary>
	private bool active;

	private bool isInitialize;
	private PlayerData playerData;
	#endregion

	#region Data Queue
	/// <summary>
	/// Raw server tip JSON; UpdateCachedTipData prunes it against serverTipDatas and writes it to
	/// PlayerPrefs.
	/// </summary>
	private JSONArray cachedTip = new JSONArray();

	private Dictionary<int, CSVData.TipData> serverTipDatas = new Dictionary<int, CSVData.TipData>();
	private List<CSVData.TipData> serverTipQueue = new List<CSVData.TipData>();
	#endregion

	public bool Active
	{
		get { return active; }
		// Switching on while no tip dialog is open starts a push at once instead of waiting for
		// the next PopTipText.
		set
		{
			PlayerPrefs.SetInt(activeKey, value ? 1 : 0);

			active = value;
			if (active && !Singleton.Normal<DialogManager>.Instance.IsActive(DialogType.Tip))
			{
				StartCoroutine(PushTipText());
			}
		}
	}

	private PlayerData PlayerData
	{
		get
		{
			if (playerData == null)
				playerData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData;

			return playerData;
		}
	}

	public float tipMoveSpeed { get; private set; }
	public float tipMoveLerpSpeed { get; private set; }
	public float tipColorLerpSpeed { get; private set; }

	public WaitForSeconds tipWait { get; private set; }
	public WaitForSeconds tipTerm { get; private set; }

	public WaitForSeconds serverTipTerm { get; private set; }
	public WaitForSeconds serverTipCycle { get; private set; }

	private bool firstRefresh = false;
	/// <summary>
	/// Only the first assignment has an effect, whatever value is assigned: it fills the server
	/// queue once, and later sets are ignored.
	/// </summary>
	public bool FirstRefresh
	{
		get { return firstRefresh; }
		set
		{
			if (firstRefresh)
				return;

			firstRefresh = true;

			RefreshServerTipQueue();
		}
	}

	/// <summary>
	/// Hands the saved, still-unexpired server tips to PlayerData on creation; the array is null
	/// when nothing was saved.
	/// </summary>
	public override void Instantiate()
	{
		base.Instantiate();

		var tips = Singleton.MonoBehaviour<TipManager>.Instance.GetOnceCachedServerTip();
		Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetTipText(tips);
	}

	public void Initialize()
	{
		isInitialize = true;
		tipMoveSpeed = GetConstantValue("tip_move_speed");
		tipMoveLerpSpeed = GetConstantValue("tip_move_lerp_speed");
		tipColorLerpSpeed = GetConstantValue("tip_color_lerp_speed");

		tipWait = new WaitForSeconds(GetConstantValue("tip_wait_time"));
		tipTerm = new WaitForSeconds(GetConstantValue("tip_term"));
		serverTipTerm = new WaitForSeconds(GetConstantValue("tip_server_term"));
		serverTipCycle = new WaitForSeconds(GetConstantValue("tip_server_cycle"));

		// Defaults to 1, so tips are on when no preference has been saved.
		active = PlayerPrefs.GetInt(activeKey, 1) == 1 ? true : false;
		PopTipText();
	}

	private float GetConstantValue(string key)
	{
		return Singleton.Normal<CSVData>.Instance.GetConstantValue<float>(key, string.Empty);
	}

	#region PushTip
	private IEnumerator PushTipText()
	{
		// The skill state and the server tip are both taken before the wait, so the dialog
		// reflects the moment the push was scheduled.
		var activeSkill = Singleton.MonoBehaviour<BattleManager>.Instance.GetSkillState(PlayerSkill.TYPE.THUNDERBOLT) == PlayerSkill.State.ACTIVATED;
		DialogData dialog = null;

		var serverTip = GetServerTipData();
		if (Active && serverTip == null)
		{
			yield return tipTerm;
			dialog = new DialogDataTip(GetClientTipData(), activeSkill);
		}
		else if (serverTip != null)
		{
			yield return serverTipTerm;
			dialog = new DialogDataTip(serverTip, activeSkill);
		}

		Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
	}

	public void PopTipText()
	{
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.Tip);

		// Server tips still show while client tips are switched off.
		if (Active || serverTipQueue.Count != 0)
		{
			StartCoroutine(PushTipText());
		}
	}

	private IEnumerator StartRefreshServerTipQueue()
	{
		// Runs once the queue has emptied; after the cycle wait every stored server tip is queued
		// again, so server tips repeat.
		yield return serverTipCycle;

		RefreshServerTipQueue();
	}

	private void RefreshServerTipQueue()
	{
		serverTipQueue.Clear();

		foreach (var data in serverTipDatas)
		{
			serverTipQueue.Add(data.Value);
		}
	}
	#endregion

	public void AddServerTipData(int id, JSONValue tip)
	{
		// Removes every entry with this id, stepping i back after each removal because later items
		// shift down; after the Add, each id appears once in the cache.
		for (var i = 0; i < cachedTip.Count(); i++)
		{
			var targetTip = cachedTip[i].Obj;
			if (targetTip.GetNumber("id") == id)
			{
				cachedTip.Remove(i);
				--i;
			}
		}

		cachedTip.Add(tip);

		var data = CSVData.TipData.DeSerializeServerTip(tip);
		serverTipDatas[id] = data;
	}

	public void RemoveServerTipData(int id, JSONValue tip)
	{
		for (var i = 0; i < cachedTip.Count(); i++)
		{
			var targetTip = cachedTip[i].Obj;
			if (targetTip.GetNumber("id") == id)
			{
				cachedTip.Remove(i);
				--i;
			}
		}

		if (serverTipDatas.ContainsKey(id))
		{
			serverTipDatas.Remove(id);
		}
	}

	#region Make Tip Data
	private CSVData.TipData GetClientTipData()
	{
		var ids = Singleton.Normal<CSVData>.Instance.GetIdsByPlayerCondition(GetPlayerCondition());

		// The integer Range excludes its upper bound, so the index runs from 0 to Count - 1.
		var targetID = ids[UnityEngine.Random.Range(0, ids.Count)];
		var clientData = Singleton.Normal<CSVData>.Instance.GetTipData(targetID);

		return clientData;
	}

	private CSVData.TipData GetServerTipData()
	{
		UpdateCachedTipData();

		// NONE and MAINTENANCE are added to the player's own flags before matching against each
		// queued tip's Condition.
		var check = PlayerCondition.NONE | PlayerCondition.MAINTENANCE;
		var playerCondition = GetPlayerCondition().AddFlag(check);

		var candidates = serverTipQueue.Where(tip => playerCondition.IsMatch(tip.Condition));
		if (candidates.Count() == 0)
			return null;

		// Takes the earliest matching tip in queue order; removing it means each tip shows at most
		// once per refill.
		var tipData = candidates.First();

		serverTipQueue.Remove(tipData);
		if (serverTipQueue.Count == 0)
			StartCoroutine(StartRefreshServerTipQueue());

		return tipData;
	}

	private void RefineServerTipDatas()
	{
		var now = ServerTime.RealtimeNow;
		// A tip whose EndTime equals now already counts as expired.
		serverTipQueue.RemoveAll(data => data.EndTime <= now);

		// Expired entries are copied to a list first so the dictionary is not changed while being
		// enumerated.
		var datas = serverTipDatas.Values.Where(data => data.EndTime <= now).ToList();
		foreach (var data in datas)
		{
			if (serverTipDatas.ContainsKey(data.ServerId))
				serverTipDatas.Remove(data.ServerId);
		}
	}

	/// <summary>
	/// Filters out expired entries into a new array without writing the stored string back.
	/// </summary>
	public JSONArray GetOnceCachedServerTip()
	{
		var json = PlayerPrefs.GetString(serverTipKey, string.Empty);
		if (string.IsNullOrEmpty(json))
			return null;

		var now = ServerTime.RealtimeNow;

		var jsonParsed = JSONArray.Parse(json);

		var parsed = new JSONArray();
		foreach (var jsonValue in jsonParsed)
		{
			var data = CSVData.TipData.DeSerializeServerTip(jsonValue);
			if (data.EndTime <= now)
				continue;

			parsed.Add(jsonValue);
		}

		return parsed;
	}

	protected void UpdateCachedTipData()
	{
		RefineServerTipDatas();

		// When the cache is empty, nothing is written to PlayerPrefs.
		if (cachedTip.Count() == 0)
			return;

		for (var i = 0; i < cachedTip.Count(); i++)
		{
			var parsed = cachedTip[i].Obj;
			var id = (int)parsed.GetNumber("id");

			if (!serverTipDatas.ContainsKey(id))
			{
				cachedTip.Remove(i);
				--i;
			}
		}

		PlayerPrefs.SetString(serverTipKey, cachedTip.ToString());
	}

	/// <summary>
	/// Example: one rebirth, in a dungeon, paid, unlinked gives NONE | AFTER_REBIRTH | DUNGEON |
	/// PAID | DO_NOT_LINK | BEFORE_REBIRTH_3_TIMES.
	/// </summary>
	private PlayerCondition GetPlayerCondition()
	{
		var condition = PlayerCondition.NONE;
		if (PlayerData.AchievementData[CSVData.AchievementData.TYPE.ACCRUE_REBIRTH] > 0)
		{
			condition |= PlayerCondition.AFTER_REBIRTH;
		}
		else
		{
			condition |= PlayerCondition.BEFORE_REBIRTH;
		}

		var battleType = Singleton.MonoBehaviour<BattleManager>.Instance.GetCurrentBattleType();
		if (battleType == BattleState.Type.LEAGUE)
		{
			condition |= PlayerCondition.LEAGUE;
		}
		else if (battleType == BattleState.Type.DUNGEON)
		{
			condition |= PlayerCondition.DUNGEON;
		}

		if (PlayerData.IsConsumer)
			condition |= PlayerCondition.PAID;
		else
			condition |= PlayerCondition.NON_PAID;

		if (PlayerData.LinkedFlatform == PlayerData.LINKED_PLATFORM_TYPE.NONE_LINKED)
			condition |= PlayerCondition.DO_NOT_LINK;

		// Independent of the rebirth check above: counts 0 to 2 set this flag, so a player with no
		// rebirths gets both BEFORE_REBIRTH and BEFORE_REBIRTH_3_TIMES.
		if (PlayerData.AchievementData[CSVData.AchievementData.TYPE.ACCRUE_REBIRTH] < 3)
			condition |= PlayerCondition.BEFORE_REBIRTH_3_TIMES;

		return condition;
	}
	#endregion
}
