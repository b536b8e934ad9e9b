/*
 * Wraps the game server's HTTP endpoints in one static call per action so that the rest of the
 * client never builds URLs itself. Every method joins Config's Host with an endpoint path, which
 * is either a ConstantValue entry or a literal, adds any query parameters, and wraps the URL, an
 * optional JSONObject body and the caller's success and failure callbacks in an HTTPRequestData.
 * It hands that to the shared GameHTTPHandler instance. The methods keep no state of their own.
 * The only values they read besides their arguments are Config's Host, the player data on
 * MainGameManager and the device identifier. Sign-up and sign-in are marked BEFORE_SIGNIN, and a
 * few frequent background calls are marked NO_WAIT; every other call uses the handler's default
 * request type.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using Ignite.DataBind.Dialog;
using UnityEngine;

/// <summary>
/// Stateless holder of static request builders. The results reach the caller only through the
/// onSuccess/onFail callbacks, which the handler invokes later, so every method returns void right
/// after queuing its request.
/// </summary>
public class APIHelper
{
	/// <summary>
	/// Sign-up is the only call that changes the body it is given: the device field is added to the
	/// caller's own JSONObject, so the caller sees that field on the object after this returns.
	/// </summary>
	public static void SignUp(JSONObject body, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		// SystemInfo.deviceUniqueIdentifier is Unity's per-device id. It ties the new account to
		// this device on the server side.
		body.Add("device", SystemInfo.deviceUniqueIdentifier);
		// BEFORE_SIGNIN marks the request as one sent while no sign-in has happened yet; SignIn
		// uses the same type. Host and the path are joined with nothing between them, so Host has
		// to end in the separator the path lacks.
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLSignUp), body, onSuccess, onFail), GameHTTPHandler.REQUEST_TYPE.BEFORE_SIGNIN);
	}

	/// <summary>
	/// Unlike SignUp, this adds no device field, so any identifying fields must already be in body
	/// when it is passed.
	/// </summary>
	public static void SignIn(JSONObject body, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLSignIn), body, onSuccess, onFail), GameHTTPHandler.REQUEST_TYPE.BEFORE_SIGNIN);
	}

	public static void PartyMemberChange(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		// No request type is passed here, so the handler's default applies; the same holds for
		// every call below that omits the second SendRequest argument. A null body is passed when
		// the endpoint needs no payload.
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLPartyMemberChange), null, onSuccess, onFail));
	}

	public static void HeroList(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLHeroList), null, onSuccess, onFail));
	}

	/// <summary>
	/// The hero id goes into the URL path rather than the body. For example, hero_id 12 gives Host
	/// + "heroes/12/hire".
	/// </summary>
	public static void HeroHire(int hero_id, int cost, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}heroes/{1}/hire", Singleton.MonoBehaviour<Config>.Instance.Host, hero_id), null, onSuccess, onFail));
	}

	/// <summary>
	/// Same path shape as HeroHire with "fire" as the last segment; a null body is sent.
	/// </summary>
	public static void HeroFire(int hero_id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}heroes/{1}/fire", Singleton.MonoBehaviour<Config>.Instance.Host, hero_id), null, onSuccess, onFail));
	}

	/// <summary>
	/// The count travels as a query parameter on the hero path. For example, hero_id 7 and
	/// enchantCount 3 give Host + "heroes/7/enchant?count=3".
	/// </summary>
	public static void HeroEnchant(int hero_id, int enchantCount, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}heroes/{1}/enchant?count={2}", Singleton.MonoBehaviour<Config>.Instance.Host, hero_id, enchantCount), null, onSuccess, onFail));
	}

	public static void HeroPromote(int hero_id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}heroes/{1}/promote", Singleton.MonoBehaviour<Config>.Instance.Host, hero_id), null, onSuccess, onFail));
	}

	public static void HeroEvolve(int hero_id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}heroes/{1}/evolve", Singleton.MonoBehaviour<Config>.Instance.Host, hero_id), null, onSuccess, onFail));
	}

	/// <summary>
	/// Both ids sit in the path. For example, hero_id 4 and skill_number 2 give Host +
	/// "heroes/4/skill/2/upgrade".
	/// </summary>
	public static void HeroSkillUpgrade(int hero_id, int skill_number, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}heroes/{1}/skill/{2}/upgrade", Singleton.MonoBehaviour<Config>.Instance.Host, hero_id, skill_number), null, onSuccess, onFail));
	}

	/// <summary>
	/// Obsolete with false as its second argument means callers still compile, with only a warning.
	/// Enchant below targets the same equipments/{id}/enchant path without the count query and with
	/// an empty body instead of null.
	/// </summary>
	[Obsolete("Not used anymore", false)]
	public static void HeroEquipmentWeaponEnchant(int equipment_id, int count, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}equipments/{1}/enchant?count={2}", Singleton.MonoBehaviour<Config>.Instance.Host, equipment_id, count), null, onSuccess, onFail));
	}

	/// <summary>
	/// An empty JSONObject is passed instead of null, so the handler is handed a non-null body even
	/// though it has no fields. Calls that pass null give the handler a different value, so do not
	/// swap one for the other when editing.
	/// </summary>
	public static void HeroEquipmentPutOn(int hero_id, int equipment_id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}heroes/{1}/equipments/{2}", Singleton.MonoBehaviour<Config>.Instance.Host, hero_id, equipment_id), new JSONObject(), onSuccess, onFail));
	}

	/// <summary>
	/// Reports a cleared enemy by stage and world in the query. For example, stage 15 in world 2
	/// gives "clear-enemy?stage=15&amp;world=2".
	/// </summary>
	public static void ClearEnemy(int stageCount, int worldCount, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		// NO_WAIT is the other non-default request type, shared with SerializeMyProperty and the
		// two guild chat calls. These are the calls that run repeatedly during play rather than
		// from a single user action.
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}clear-enemy?stage={1}&world={2}", Singleton.MonoBehaviour<Config>.Instance.Host, stageCount.ToString(), worldCount.ToString()), null, onSuccess, onFail), GameHTTPHandler.REQUEST_TYPE.NO_WAIT);
	}

	public static void EquipmentList(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLEquimentList), null, onSuccess, onFail));
	}

	/// <summary>
	/// The caller builds the whole sell payload; it is forwarded unchanged.
	/// </summary>
	public static void EquipmentSell(JSONObject body, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLEquipmentSell), body, onSuccess, onFail));
	}

	public static void ArtifactShowWindowList(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLArtifactShowWindowList), null, onSuccess, onFail));
	}

	public static void ArtifactShowWindowRefresh(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLArtifactShowWindowRefersh), null, onSuccess, onFail));
	}

	public static void ArtifactShowWindowRefreshByGem(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLArtifactShowWindowRefershByGem), null, onSuccess, onFail));
	}

	/// <summary>
	/// Buying uses the artifact's metadata id in the query, while ArtifactUpgrade below puts the
	/// owned artifact's id in the path.
	/// </summary>
	public static void ArtifactBuy(int artifact_metadata_id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}?artifact_metadata_id={2}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLArtifactBuy, artifact_metadata_id), null, onSuccess, onFail));
	}

	/// <summary>
	/// Like EquipmentSell, the sell payload is supplied complete by the caller.
	/// </summary>
	public static void ArtifactSell(JSONObject body, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLArtifactSell), body, onSuccess, onFail));
	}

	/// <summary>
	/// For example, artifact_id 30 gives Host + "artifacts/30/upgrade"; no body is sent.
	/// </summary>
	public static void ArtifactUpgrade(int artifact_id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}artifacts/{1}/upgrade", Singleton.MonoBehaviour<Config>.Instance.Host, artifact_id), null, onSuccess, onFail));
	}

	public static void AdventureList(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLAdventureList), null, onSuccess, onFail));
	}

	public static void AdventureListRefresh(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLAdventureListRefresh), null, onSuccess, onFail));
	}

	/// <summary>
	/// The cost is sent to the server in the query. For example, cost 50 appends "?cost=50" to the
	/// refresh endpoint.
	/// </summary>
	public static void AdventureListImmediateRefresh(int cost, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}?cost={2}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLAdventureImmediateRefresh, cost), null, onSuccess, onFail));
	}

	public static void AdventureStart(JSONObject body, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLAdventureStart), body, onSuccess, onFail));
	}

	/// <summary>
	/// string.Format receives an object array here because there are four placeholders. For
	/// example, adventure_id 9 and cost 20 give "...?adventure_id=9&amp;cost=20".
	/// </summary>
	public static void AdventureImmediateFinish(int adventure_id, int cost, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}?adventure_id={2}&cost={3}", new object[]
		{
			Singleton.MonoBehaviour<Config>.Instance.Host,
			ConstantValue.URLAdventureImmediateFinish,
			adventure_id,
			cost
		}), null, onSuccess, onFail));
	}

	/// <summary>
	/// Reward collection names the adventure only by id in the query; no body is sent.
	/// </summary>
	public static void AdventureGetReward(int adventure_id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}?adventure_id={2}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLAdventureGetReward, adventure_id), null, onSuccess, onFail));
	}

	/// <summary>
	/// Same cost-in-query pattern as AdventureListImmediateRefresh.
	/// </summary>
	public static void AdventureIncreaseMaxSlot(int cost, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}?cost={2}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLAdventureIncreaseMaxSlot, cost), null, onSuccess, onFail));
	}

	public static void InfinityDungeonEnter(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		// Unlike every other path here, the dungeon entry path is read at call time from the
		// player's data instead of from ConstantValue. The URL is therefore whatever
		// PlayerData.DungeonEnterUrl holds when this runs.
		string url = string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonEnterUrl);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, null, onSuccess, onFail));
	}

	/// <summary>
	/// Exit carries a caller-built body, while entry sends none.
	/// </summary>
	public static void InfinityDungeonExit(JSONObject body, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLInfinityDungeonExit), body, onSuccess, onFail));
	}

	public static void InfinityDungeonBuyTicket(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLInfinityDungeonBuyTicket), null, onSuccess, onFail));
	}

	public static void InfinityDungeonIncreaseMaxTicket(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLInfinityDungeonIncreaseMaxTicket), null, onSuccess, onFail));
	}

	/// <summary>
	/// The number of tickets to add goes in the query as ticket_count. For example, 5 gives
	/// "?ticket_count=5".
	/// </summary>
	public static void IncreaseDungeonTicket(int ticketCount, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}?ticket_count={2}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLInfinityDungeonIncreaseTicket, ticketCount), null, onSuccess, onFail));
	}

	public static void SecretShopList(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLSecretShopList), null, onSuccess, onFail));
	}

	/// <summary>
	/// The item is named by its metadata id in the query, not in the path.
	/// </summary>
	public static void SecretShopBuy(int secret_shop_item_metadata_id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}?secret_shop_item_metadata_id={2}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLSecretShopBuy, secret_shop_item_metadata_id), null, onSuccess, onFail));
	}

	public static void LeagueList(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLLeagueList), null, onSuccess, onFail));
	}

	/// <summary>
	/// League duel calls share the "leagues/duels/{league_id}/" prefix and differ only in the final
	/// segment. For example, league_id 3 gives "leagues/duels/3/register".
	/// </summary>
	public static void LeagueDuelRegister(int league_id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}leagues/duels/{1}/register", Singleton.MonoBehaviour<Config>.Instance.Host, league_id), null, onSuccess, onFail));
	}

	/// <summary>
	/// The new party comes in the caller's body; the league id goes in the path.
	/// </summary>
	public static void LeagueDuelPartyMemberChange(int league_id, JSONObject body, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}leagues/duels/{1}/party-member-change", Singleton.MonoBehaviour<Config>.Instance.Host, league_id), body, onSuccess, onFail));
	}

	public static void LeagueDuelOpponentInfo(int league_id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}leagues/duels/{1}/opponent-info", Singleton.MonoBehaviour<Config>.Instance.Host, league_id), null, onSuccess, onFail));
	}

	public static void LeagueDuelOpponentChange(int league_id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}leagues/duels/{1}/opponent-change", Singleton.MonoBehaviour<Config>.Instance.Host, league_id), null, onSuccess, onFail));
	}

	/// <summary>
	/// Starting a duel sends a caller-built body, while finishing sends only the result in the
	/// query.
	/// </summary>
	public static void LeagueDuelStart(int league_id, JSONObject body, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}leagues/duels/{1}/duel-start", Singleton.MonoBehaviour<Config>.Instance.Host, league_id), body, onSuccess, onFail));
	}

	/// <summary>
	/// result is placed into the query exactly as given, with no conversion.
	/// </summary>
	public static void LeagueDuelFinish(int league_id, string result, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}leagues/duels/{1}/duel-finish?result={2}", Singleton.MonoBehaviour<Config>.Instance.Host, league_id, result), null, onSuccess, onFail));
	}

	/// <summary>
	/// Here the league id goes in the query, not in the path as it does for the duel calls. For
	/// example, 3 gives "leagues/buy-ticket?league_id=3".
	/// </summary>
	public static void LeagueBuyTicket(int leagueid, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}leagues/buy-ticket?league_id={1}", Singleton.MonoBehaviour<Config>.Instance.Host, leagueid), null, onSuccess, onFail));
	}

	/// <summary>
	/// Unlike LeagueBuyTicket, this call names no league; only the ticket count is sent.
	/// </summary>
	public static void IncreaseLeagueTickets(int ticketCount, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}leagues/increase-ticket?ticket_count={1}", Singleton.MonoBehaviour<Config>.Instance.Host, ticketCount), null, onSuccess, onFail));
	}

	/// <summary>
	/// For example, league_id 3 gives "leagues/3/increase-max-ticket".
	/// </summary>
	public static void LeagueIncreaseMaxTicket(int league_id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}leagues/{1}/increase-max-ticket", Singleton.MonoBehaviour<Config>.Instance.Host, league_id), null, onSuccess, onFail));
	}

	/// <summary>
	/// History, rank and hall-of-fame queries all follow "leagues/{id}/&lt;name&gt;" and send no
	/// body.
	/// </summary>
	public static void ShowLeagueHistory(int league_id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}leagues/{1}/history", Singleton.MonoBehaviour<Config>.Instance.Host, league_id), null, onSuccess, onFail));
	}

	public static void ShowLeagueRanking(int league_id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}leagues/{1}/rank", Singleton.MonoBehaviour<Config>.Instance.Host, league_id), null, onSuccess, onFail));
	}

	/// <summary>
	/// The honor shop names its item by metadata id, while the special shop below uses a plain
	/// item_id.
	/// </summary>
	public static void HonorShopBuy(int honorshopItemID, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}honor-shop/buy?honor_shop_item_metadata_id={1}", Singleton.MonoBehaviour<Config>.Instance.Host, honorshopItemID), null, onSuccess, onFail));
	}

	public static void SpecialShopBuy(int spceialShopItemId, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}special-shop/buy?item_id={1}", Singleton.MonoBehaviour<Config>.Instance.Host, spceialShopItemId), null, onSuccess, onFail));
	}

	public static void GMarketBuy(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLGMarketBuy), null, onSuccess, onFail));
	}

	public static void GMarketListUpdate(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLGMarketListUpdate), null, onSuccess, onFail));
	}

	/// <summary>
	/// The cost goes in the query, in the same pattern as the other cost-bearing calls.
	/// </summary>
	public static void QuestAutoUpgrade(int cost, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}?cost={2}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLQuestAutoUpgrade, cost), null, onSuccess, onFail));
	}

	/// <summary>
	/// Sends all revival figures in the query. The numbers are turned into text with ToString, so
	/// reward_rune appears in whatever format double.ToString gives on the device.
	/// </summary>
	public static void Revival(int stage, int power_revival, double reward_rune, string necklace_of_memories, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		// Six values require the object[] form of string.Format. For example, stage 120,
		// power_revival 1, reward_rune 2.5 and necklace "x" fill the four query slots in that
		// order.
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}?stage={2}&power_revival={3}&reward_rune={4}&necklace_of_memories={5}", new object[]
		{
			Singleton.MonoBehaviour<Config>.Instance.Host,
			ConstantValue.URLRevival,
			stage,
			power_revival.ToString(),
			reward_rune.ToString(),
			necklace_of_memories
		}), null, onSuccess, onFail));
	}

	public static void CashShopBuy(int item_id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}?item_id={2}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLCashShopBuy, item_id.ToString()), null, onSuccess, onFail));
	}

	/// <summary>
	/// The shop type chooses a suffix appended straight after the shared list path.
	/// </summary>
	public static void ShopItemList(ShopType shopType, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		string url = null;
		// Cash appends "cash" and Honor appends "honor", e.g. Host + URLShopListItem + "honor".
		if (shopType != ShopType.Cash)
		{
			if (shopType == ShopType.Honor)
			{
				url = string.Format("{0}{1}{2}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLShopListItem, "honor");
			}
		}
		else
		{
			url = string.Format("{0}{1}{2}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLShopListItem, "cash");
		}
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, null, onSuccess, onFail));
	}

	/// <summary>
	/// Posts the player's property snapshot to "my-properties" as NO_WAIT; GetPlayerData reads the
	/// same path with a null body.
	/// </summary>
	public static void SerializeMyProperty(JSONObject body, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, "my-properties"), body, onSuccess, onFail), GameHTTPHandler.REQUEST_TYPE.NO_WAIT);
	}

	/// <summary>
	/// onFail defaults to null, so callers may omit the failure callback; the handler then receives
	/// null for it.
	/// </summary>
	public static void MailboxList(Action<JSONObject> onSuccess, Action<JSONObject> onFail = null)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLMailboxList), null, onSuccess, onFail));
	}

	/// <summary>
	/// Marks several mails as taken in one request. The ids go in a JSON array under "mail_ids"
	/// rather than in the URL.
	/// </summary>
	public static void MailboxTake(List<ulong> ids, Action<JSONObject> onSuccess, Action<JSONObject> onFail = null)
	{
		JSONObject jsonobject = new JSONObject();
		JSONArray jsonarray = new JSONArray();
		foreach (ulong num in ids)
		{
			// Each ulong id is cast to double because JSONValue stores numbers as doubles. The
			// array keeps the order of the list, and an empty list sends an empty array.
			jsonarray.Add(new JSONValue((double)num));
		}
		jsonobject.Add("mail_ids", jsonarray);
		// The path is fixed, and the only variable part is the body built above.
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}mailbox/taken", Singleton.MonoBehaviour<Config>.Instance.Host), jsonobject, onSuccess, onFail));
	}

	/// <summary>
	/// A single mail is deleted by id in the path, e.g. mail_id 8 gives "mailbox/8/delete".
	/// </summary>
	public static void MailboxDelete(int mail_id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}mailbox/{1}/delete", Singleton.MonoBehaviour<Config>.Instance.Host, mail_id), null, onSuccess, onFail));
	}

	/// <summary>
	/// For example, mission_id 6 gives "mission/6/get_reward".
	/// </summary>
	public static void MissionGetReward(int mission_id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}mission/{1}/get_reward", Singleton.MonoBehaviour<Config>.Instance.Host, mission_id), null, onSuccess, onFail));
	}

	/// <summary>
	/// The lottery group is chosen by group_id in the query.
	/// </summary>
	public static void LotteryRun(int group_id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}?group_id={2}", Singleton.MonoBehaviour<Config>.Instance.Host, ConstantValue.URLLotteryRun, group_id), null, onSuccess, onFail));
	}

	/// <summary>
	/// Same "my-properties" path as SerializeMyProperty but with a null body and the default
	/// request type.
	/// </summary>
	public static void GetPlayerData(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}my-properties", Singleton.MonoBehaviour<Config>.Instance.Host), null, onSuccess, onFail));
	}

	public static void AcheivementList(Action<JSONObject> onSuccess, Action<JSONObject> onFail = null)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}achievements", Singleton.MonoBehaviour<Config>.Instance.Host), null, onSuccess, onFail));
	}

	/// <summary>
	/// Asks the server for a purchase payload tied to item_id, which is sent as text in the query.
	/// </summary>
	public static void GetDevelopmentPayLoad(int itemid, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}purchase/issue-payload?item_id={1}", Singleton.MonoBehaviour<Config>.Instance.Host, itemid.ToString()), null, onSuccess, onFail));
	}

	/// <summary>
	/// The achievement is named by metadata id in the query, e.g. 40 gives
	/// "achievements/register?achievement_metadata_id=40".
	/// </summary>
	public static void AcheivementRegister(int metadataID, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}?achievement_metadata_id={2}", Singleton.MonoBehaviour<Config>.Instance.Host, "achievements/register", metadataID), null, onSuccess, onFail));
	}

	/// <summary>
	/// The coupon code is inserted into the query as given.
	/// </summary>
	public static void CouponUse(string couponCode, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}{1}?code={2}", Singleton.MonoBehaviour<Config>.Instance.Host, "coupon-use", couponCode), null, onSuccess, onFail));
	}

	public static void AcheivementCompleteList(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}achievements/complete", Singleton.MonoBehaviour<Config>.Instance.Host), null, onSuccess, onFail));
	}

	/// <summary>
	/// Sends a payload string back to the server for checking. The string goes in the
	/// developer_payload query field unchanged.
	/// </summary>
	public static void AuthentificateDevelopmentPayLoad(string payload, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}purchase/verify-payload?developer_payload={1}", Singleton.MonoBehaviour<Config>.Instance.Host, payload), null, onSuccess, onFail));
	}

	/// <summary>
	/// Posts a caller-built receipt body to the literal "cash-shop/buy" path.
	/// </summary>
	public static void CheckReceipt(JSONObject body, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}cash-shop/buy", Singleton.MonoBehaviour<Config>.Instance.Host), body, onSuccess, onFail));
	}

	/// <summary>
	/// Both user-check and user-id-register forward the caller's body unchanged.
	/// </summary>
	public static void UserCheck(JSONObject body, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}user-check", Singleton.MonoBehaviour<Config>.Instance.Host), body, onSuccess, onFail));
	}

	public static void RegisterUserID(JSONObject body, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}user-id-register", Singleton.MonoBehaviour<Config>.Instance.Host), body, onSuccess, onFail));
	}

	public static void FirstSharing(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}first-share", Singleton.MonoBehaviour<Config>.Instance.Host), null, onSuccess, onFail));
	}

	/// <summary>
	/// The reward is chosen by name in the query.
	/// </summary>
	public static void AngelReward(string rewardName, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}angel-reward?reward_name={1}", Singleton.MonoBehaviour<Config>.Instance.Host, rewardName), null, onSuccess, onFail));
	}

	/// <summary>
	/// The cost goes in the query, as in the other slot-increase calls.
	/// </summary>
	public static void ArtifactMaxSlotIncrease(int cost, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}artifacts/increase-max-slot?cost={1}", Singleton.MonoBehaviour<Config>.Instance.Host, cost), null, onSuccess, onFail));
	}

	/// <summary>
	/// The nickname is sent as Base64 of its UTF-8 bytes, so any characters can travel as ASCII.
	/// For example, "abc" becomes "YWJj".
	/// </summary>
	public static void ChangeNickName(string nicknameValue, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}nickname/change?nickname={1}", Singleton.MonoBehaviour<Config>.Instance.Host, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(nicknameValue))), null, onSuccess, onFail));
	}

	/// <summary>
	/// Same shape as ArtifactMaxSlotIncrease but for the inventory path.
	/// </summary>
	public static void IncreaseInventorySlotCount(int cost, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}inventory/increase-max-slot?cost={1}", Singleton.MonoBehaviour<Config>.Instance.Host, cost), null, onSuccess, onFail));
	}

	/// <summary>
	/// The reset request carries a caller-built body.
	/// </summary>
	public static void ResetPlayerData(JSONObject body, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}reset/user", Singleton.MonoBehaviour<Config>.Instance.Host), body, onSuccess, onFail));
	}

	public static void ShowHOF(int leagueID, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}leagues/{1}/hall-of-fame", Singleton.MonoBehaviour<Config>.Instance.Host, leagueID), null, onSuccess, onFail));
	}

	/// <summary>
	/// The tier enum is sent as its integer value in the path. For example, leagueID 5 and a tier
	/// whose value is 2 give "leagues/5/2/reward".
	/// </summary>
	public static void GetDailyLeagueReward(int leagueID, TIER tier, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}leagues/{1}/{2}/reward", Singleton.MonoBehaviour<Config>.Instance.Host, leagueID, ((int)tier).ToString()), null, onSuccess, onFail));
	}

	/// <summary>
	/// deviceID is sent under the mac_address query name.
	/// </summary>
	public static void RegistRecommenderCode(string code, string deviceID, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}recommender/register?code={1}&mac_address={2}", Singleton.MonoBehaviour<Config>.Instance.Host, code, deviceID), null, onSuccess, onFail));
	}

	/// <summary>
	/// The league goes in the path and the user in the query, e.g.
	/// "leagues/3/hero-party-info?user_id=77".
	/// </summary>
	public static void ShowOpponentUserDetailInfo(int currentLeagueID, int userID, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}leagues/{1}/hero-party-info?user_id={2}", Singleton.MonoBehaviour<Config>.Instance.Host, currentLeagueID, userID), null, onSuccess, onFail));
	}

	/// <summary>
	/// Only the hero id is needed; no league is named.
	/// </summary>
	public static void ShowOpponentHeroEquipmentInfo(int heroID, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}leagues/hero-equipments-info?hero_id={1}", Singleton.MonoBehaviour<Config>.Instance.Host, heroID), null, onSuccess, onFail));
	}

	/// <summary>
	/// The league goes in the path and the round in the query.
	/// </summary>
	public static void ShowOpponentUserDetailInfoInHallOfFame(int currentLeagueID, int round, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}leagues/{1}/hof-hero-party-info?&round={2}", Singleton.MonoBehaviour<Config>.Instance.Host, currentLeagueID, round), null, onSuccess, onFail));
	}

	public static void GetRecommenderCountFromServer(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}recommender/reward", Singleton.MonoBehaviour<Config>.Instance.Host), null, onSuccess, onFail));
	}

	/// <summary>
	/// The items to dismantle come in the caller's body.
	/// </summary>
	public static void Dismantle(JSONObject body, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}dismantle", Singleton.MonoBehaviour<Config>.Instance.Host), body, onSuccess, onFail));
	}

	/// <summary>
	/// Equipment enchant posts an empty JSONObject to "equipments/{id}/enchant"; for example, id 15
	/// gives "equipments/15/enchant".
	/// </summary>
	public static void Enchant(int id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}equipments/{1}/enchant", Singleton.MonoBehaviour<Config>.Instance.Host, id), new JSONObject(), onSuccess, onFail));
	}

	/// <summary>
	/// Plain and advanced compose take caller-built bodies on sibling paths.
	/// </summary>
	public static void Compose(JSONObject body, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}equipments/compose", Singleton.MonoBehaviour<Config>.Instance.Host), body, onSuccess, onFail));
	}

	public static void AdvancedCompose(JSONObject body, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}equipments/compose/advanced", Singleton.MonoBehaviour<Config>.Instance.Host), body, onSuccess, onFail));
	}

	/// <summary>
	/// Retry needs no fields but still sends an empty JSONObject, not null.
	/// </summary>
	public static void RetryAdvancedCompose(Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}equipments/compose/advanced/retry", Singleton.MonoBehaviour<Config>.Instance.Host), new JSONObject(), onSuccess, onFail));
	}

	public static void CancelAdvancedCompose(JSONObject body, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}equipments/compose/advanced/cancel", Singleton.MonoBehaviour<Config>.Instance.Host), body, onSuccess, onFail));
	}

	/// <summary>
	/// Applying picks the result by equipment_id in the query, without a body.
	/// </summary>
	public static void ApplyAdvancedCompose(int id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}equipments/compose/advanced?equipment_id={1}", Singleton.MonoBehaviour<Config>.Instance.Host, id), null, onSuccess, onFail));
	}

	/// <summary>
	/// For example, id 3 gives "consumables/3", with an empty body.
	/// </summary>
	public static void Consume(int id, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(string.Format("{0}consumables/{1}", Singleton.MonoBehaviour<Config>.Instance.Host, id), new JSONObject(), onSuccess, onFail));
	}

	/// <summary>
	/// The hero goes in the path and the talent in the id query, e.g. heroId 2 and talentId 9 give
	/// "talent/2/update?id=9". The failure callback is optional.
	/// </summary>
	public static void UpdateTalent(int heroId, int talentId, Action<JSONObject> onSuccessAddTalent, Action<JSONObject> onFailedAddTalent = null)
	{
		string url = string.Format("{0}talent/{1}/update?id={2}", Singleton.MonoBehaviour<Config>.Instance.Host, heroId, talentId);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, null, onSuccessAddTalent, onFailedAddTalent));
	}

	/// <summary>
	/// Same URL shape as UpdateTalent with "enchant" in place of "update"; here the failure
	/// callback is required.
	/// </summary>
	public static void EnchantTalent(int heroId, int talentId, Action<JSONObject> onSuccessAddTalent, Action<JSONObject> onFailedAddTalent)
	{
		string url = string.Format("{0}talent/{1}/enchant?id={2}", Singleton.MonoBehaviour<Config>.Instance.Host, heroId, talentId);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, null, onSuccessAddTalent, onFailedAddTalent));
	}

	/// <summary>
	/// Fetching and applying a verifying code use the same URL; this call sends a null body.
	/// </summary>
	public static void GetAccountVerifyingCode(Action<JSONObject> success, Action<JSONObject> fail)
	{
		string url = string.Format("{0}verify/user-code", Singleton.MonoBehaviour<Config>.Instance.Host);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, null, success, fail));
	}

	public static void ApplyAcountVerifyingCode(string code, Action<JSONObject> success, Action<JSONObject> fail)
	{
		string url = string.Format("{0}verify/user-code", Singleton.MonoBehaviour<Config>.Instance.Host);
		JSONObject jsonobject = new JSONObject();
		// The apply call differs from the fetch only by this body holding the entered code.
		jsonobject.Add("code", new JSONValue(code));
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, jsonobject, success, fail));
	}

	/// <summary>
	/// Reading the auto-dismantle option sends no body; SetEquipmentAutoDismantleOption posts the
	/// caller's body to the same URL.
	/// </summary>
	public static void GetEquipmentAutoDismantleOption(Action<JSONObject> success, Action<JSONObject> fail)
	{
		string url = string.Format("{0}equipments/auto-dismantle", Singleton.MonoBehaviour<Config>.Instance.Host);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, null, success, fail));
	}

	public static void SetEquipmentAutoDismantleOption(JSONObject body, Action<JSONObject> success, Action<JSONObject> fail)
	{
		string url = string.Format("{0}equipments/auto-dismantle", Singleton.MonoBehaviour<Config>.Instance.Host);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, body, success, fail));
	}

	public static void ReforgeEquipment(int equipmentId, Action<JSONObject> success, Action<JSONObject> fail)
	{
		string url = string.Format("{0}equipments/reforge", Singleton.MonoBehaviour<Config>.Instance.Host);
		JSONObject jsonobject = new JSONObject();
		// The id is sent in the body as a number, cast to double for JSONValue.
		jsonobject.Add("equipment_id", (double)equipmentId);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, jsonobject, success, fail));
	}

	public static void ChangeLockEquipmentOption(int equipmentId, int optionMetaDataId, Action<JSONObject> success, Action<JSONObject> fail)
	{
		string url = string.Format("{0}equipments/option/on-off", Singleton.MonoBehaviour<Config>.Instance.Host, equipmentId, optionMetaDataId);
		JSONObject jsonobject = new JSONObject();
		// Both ids go in the body as numbers, cast to double.
		jsonobject.Add("equipment_id", (double)equipmentId);
		jsonobject.Add("option_id", (double)optionMetaDataId);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, jsonobject, success, fail));
	}

	public static void GuildInit(Action<JSONObject> success, Action<JSONObject> fail)
	{
		string url = string.Format("{0}guild/init", Singleton.MonoBehaviour<Config>.Instance.Host);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, null, success, fail));
	}

	/// <summary>
	/// The caller supplies the whole guild description as the body; ModifyGuild uses the same
	/// pattern.
	/// </summary>
	public static void CreateGuild(JSONObject guild, Action<JSONObject> success, Action<JSONObject> fail)
	{
		string url = string.Format("{0}guild/create", Singleton.MonoBehaviour<Config>.Instance.Host);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, guild, success, fail));
	}

	public static void CheckGuildName(string name, Action<JSONObject> success, Action<JSONObject> fail)
	{
		// The guild name is Base64-encoded from UTF-8, as in ChangeNickName.
		string url = string.Format("{0}guild/name-check?guild_name={1}", Singleton.MonoBehaviour<Config>.Instance.Host, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(name)));
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, null, success, fail));
	}

	public static void ModifyGuild(JSONObject guild, Action<JSONObject> success, Action<JSONObject> fail)
	{
		string url = string.Format("{0}guild/modify", Singleton.MonoBehaviour<Config>.Instance.Host);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, guild, success, fail));
	}

	/// <summary>
	/// The list type decides the query string added to "guild/list"; page is used only for Ranking.
	/// </summary>
	public static void GetGuildList(DialogGuildListContext.ListType type, Action<JSONObject> success, Action<JSONObject> fail = null, int page = 0)
	{
		string url = string.Format("{0}guild/list", Singleton.MonoBehaviour<Config>.Instance.Host);
		DialogGuildListContext.ListType listType = type;
		// Available adds no query. Ranking adds the page, e.g. page 2 gives
		// "guild/list?ranking_page=2". Joinin adds "?joinin=true".
		if (listType != DialogGuildListContext.ListType.Available)
		{
			if (listType != DialogGuildListContext.ListType.Ranking)
			{
				if (listType == DialogGuildListContext.ListType.Joinin)
				{
					url += "?joinin=true";
				}
			}
			else
			{
				url += string.Format("?ranking_page={0}", page);
			}
		}
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, null, success, fail));
	}

	public static void GetGuildListByName(string name, Action<JSONObject> success, Action<JSONObject> fail = null)
	{
		// The search text is inserted into the query as given.
		string url = string.Format("{0}guild/list?search={1}", Singleton.MonoBehaviour<Config>.Instance.Host, name);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, null, success, fail));
	}

	public static void GetGuildAttendReward(Action<JSONObject> success, Action<JSONObject> fail)
	{
		string url = string.Format("{0}guild/attend/get_reward", Singleton.MonoBehaviour<Config>.Instance.Host);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, null, success, fail));
	}

	/// <summary>
	/// Builds a single join/leave body: "join" is "in" or "out", and only joining also sends the
	/// lead hero.
	/// </summary>
	public static void JoinGuild(int guildId, bool join, Action<JSONObject> success, Action<JSONObject> fail)
	{
		JSONObject jsonobject = new JSONObject();
		string value = null;
		if (join)
		{
			value = "in";
			// On joining, the id of the hero returned by GetBestHeroData is sent as lead_hero_id,
			// read from player data at call time.
			jsonobject.Add("lead_hero_id", (double)Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetBestHeroData().Id);
		}
		else
		{
			value = "out";
		}
		// guild_id is added in both branches, cast to double for JSONValue.
		jsonobject.Add("guild_id", (double)guildId);
		jsonobject.Add("join", value);
		string url = string.Format("{0}guild/join/update", Singleton.MonoBehaviour<Config>.Instance.Host);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, jsonobject, success, fail));
	}

	/// <summary>
	/// Kicking out uses the same member/update path as UpdateGuildMember, with member_id and a
	/// kick_out key in the body.
	/// </summary>
	public static void KickoutMember(int userId, Action<JSONObject> success, Action<JSONObject> fail)
	{
		string url = string.Format("{0}guild/member/update", Singleton.MonoBehaviour<Config>.Instance.Host);
		JSONObject jsonobject = new JSONObject();
		jsonobject.Add("member_id", (double)userId);
		jsonobject.Add("kick_out", string.Empty);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, jsonobject, success, fail));
	}

	public static void SignOutGuild(Action<JSONObject> success, Action<JSONObject> fail)
	{
		string url = string.Format("{0}guild/signout", Singleton.MonoBehaviour<Config>.Instance.Host);
		// Sign-out sends an empty JSONObject rather than null.
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, new JSONObject(), success, fail));
	}

	public static void UpdateGuildMember(JSONObject body, Action<JSONObject> success, Action<JSONObject> fail)
	{
		string url = string.Format("{0}guild/member/update", Singleton.MonoBehaviour<Config>.Instance.Host);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, body, success, fail));
	}

	public static void GetJoininMemberList(Action<JSONObject> success, Action<JSONObject> fail)
	{
		string url = string.Format("{0}guild/joinin/list", Singleton.MonoBehaviour<Config>.Instance.Host);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, null, success, fail));
	}

	/// <summary>
	/// Approve and reject post to the same URL and differ only in the "join" value.
	/// </summary>
	public static void ApproveGuildJoinin(int userId, Action<JSONObject> success, Action<JSONObject> fail)
	{
		string url = string.Format("{0}guild/join/approve", Singleton.MonoBehaviour<Config>.Instance.Host);
		JSONObject jsonobject = new JSONObject();
		jsonobject.Add("join", "approve");
		jsonobject.Add("joinin_user_id", (double)userId);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, jsonobject, success, fail));
	}

	public static void RejectGuildJoinin(int userId, Action<JSONObject> success, Action<JSONObject> fail)
	{
		string url = string.Format("{0}guild/join/approve", Singleton.MonoBehaviour<Config>.Instance.Host);
		JSONObject jsonobject = new JSONObject();
		jsonobject.Add("join", "reject");
		jsonobject.Add("joinin_user_id", (double)userId);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, jsonobject, success, fail));
	}

	public static void GetGuildChatList(string time, Action<JSONObject> success, Action<JSONObject> fail)
	{
		// Polls chat newer than the given time via the last_chat_date query, as NO_WAIT.
		string url = string.Format("{0}guild/chatting/update?last_chat_date={1}", Singleton.MonoBehaviour<Config>.Instance.Host, time);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, null, success, fail), GameHTTPHandler.REQUEST_TYPE.NO_WAIT);
	}

	public static void UpdateGuildChat(string time, string content, Action<JSONObject> success, Action<JSONObject> fail)
	{
		string url = string.Format("{0}guild/chatting/update", Singleton.MonoBehaviour<Config>.Instance.Host);
		JSONObject jsonobject = new JSONObject();
		// Sending a message uses the same path as polling, with the time and content moved into
		// the body.
		jsonobject.Add("last_chat_date", time);
		jsonobject.Add("chat_content", content);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, jsonobject, success, fail), GameHTTPHandler.REQUEST_TYPE.NO_WAIT);
	}

	public static void UpgradeGuildArtifact(int metaDataId, Action<JSONObject> success, Action<JSONObject> fail)
	{
		string url = string.Format("{0}guild/artifact/upgrade", Singleton.MonoBehaviour<Config>.Instance.Host);
		JSONObject jsonobject = new JSONObject();
		// The artifact's metadata id is sent under the key "id", cast to double.
		jsonobject.Add("id", (double)metaDataId);
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.SendRequest(new HTTPRequestData(url, jsonobject, success, fail));
	}
}
