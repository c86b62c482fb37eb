using System;

namespace BLL_Play4TheGAME
{
	/// <summary>
	/// MatchStatus is nullable, so a match with no status reads null, which is not 0 (finished).
	/// </summary>
	public class Match
	{
		public int ID{get;set;}
		public string MatchNo{get;set;}
		public string Venue{get;set;}
		public DateTime Start{get;set;}
		public DateTime End{get;set;}
		public int TeamID1{get;set;}
		public int TeamID2{get;set;}
		
		/// <summary>
		/// 0 => "Match Finished"
		/// 1 => "Match Not Started"
		/// 2 => "Match In Progress"
		/// 3 => "Match Aborted"
		/// 4 => "Match Postponed"
		/// </summary>
		public int? MatchStatus {get; set;}
		
		public Match (int matchID)
		{
			ID = matchID;
		}
		
		
	}
}
