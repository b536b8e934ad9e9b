// Stand-in for the game's server: each player's part in the leagues (Api.League.cs).
using System;
using System.Collections.Generic;

namespace GameServer
{
	/// <summary>One duel a player fought in a league.</summary>
	public sealed class LeagueDuelState
	{
		public bool Won { get; set; }
		public long OpponentId { get; set; }
		public int EloDifference { get; set; }
		public DateTime EndTime { get; set; }
	}

	/// <summary>A player registered in a league: its points, record, duel party and opponent.</summary>
	public sealed class LeagueEntryState
	{
		public int LeagueId { get; set; }
		public int Round { get; set; }
		public int Elo { get; set; }
		/// <summary>The TIER value the points reach.</summary>
		public int Tier { get; set; }
		public int Win { get; set; }
		public int Lose { get; set; }
		/// <summary>The duel party: hired heroes' ids.</summary>
		public List<int> Party { get; set; } = new List<int>();
		/// <summary>The player drawn to fight; 0 before one is.</summary>
		public long OpponentId { get; set; }
		/// <summary>A duel started (a ticket taken) and not finished yet.</summary>
		public bool DuelStarted { get; set; }
		public List<LeagueDuelState> History { get; set; } = new List<LeagueDuelState>();
	}

	public sealed partial class PlayerState
	{
		public List<LeagueEntryState> Leagues { get; set; } = new List<LeagueEntryState>();
	}
}
