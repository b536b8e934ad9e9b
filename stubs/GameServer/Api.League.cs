// Stand-in for the game's server: the nickname and the league's calls (UIComponentLeagueTab, LeagueListItem, the league
// dialogs and BattleStateLeague, as APIHelper builds them).
//
//   GET nickname/change?nickname=B64                              -> nickname                  refused: a forbidden word (40), a name taken (38)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Api
	{
		public const int AlreadyExistsName = 38;
		public const int IsForbiddenWord = 40;

		partial void AddLeagueHandlers()
		{
			_handlers.Add("GET nickname/change", ChangeNickName);
		}

		/// <summary>GET nickname/change?nickname=: the name (UTF-8, base64) becomes the player's, unless it holds a
		/// forbidden word (forbidden_word.csv) or another player has it.</summary>
		JsonObject ChangeNickName(PlayerState player, Server.Request request)
		{
			string encoded;
			string nickname;
			if (!request.Query.TryGetValue("nickname", out encoded)) throw new ApiError(InvalidRequest, "no nickname");
			try
			{
				// the client doesn't escape the base64 in the query: a '+' arrives as a space
				nickname = Encoding.UTF8.GetString(Convert.FromBase64String(encoded.Replace(' ', '+'))).Trim();
			}
			catch (FormatException)
			{
				throw new ApiError(InvalidRequest, "the nickname is not base64");
			}
			if (nickname.Length == 0) throw new ApiError(InvalidRequest, "an empty nickname");
			if (_tables.ForbiddenWords.Any(w => nickname.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0))
				throw new ApiError(IsForbiddenWord, "the nickname holds a forbidden word");
			if (_players.All.Any(p => p != player && string.Equals(p.Nickname, nickname, StringComparison.OrdinalIgnoreCase)))
				throw new ApiError(AlreadyExistsName, "another player has this nickname");

			player.Nickname = nickname;
			return new JsonObject { ["nickname"] = nickname };
		}
	}
}
