using System;
using System.Collections.Generic;
using System.Linq;
using DAL_Play4TheGAME;

namespace BLL_Play4TheGAME
{
	/// <summary>
	/// Process-wide match list, loaded from the database once, on first access.
	/// </summary>
	public class Matches
	{
		private static Matches _matches;
		private static object syncLock=new object();
		
		DAL_Play4TheGAME.Matches dalMatches;
		
		public List<Match> All {get; set;}
		
		private Matches ()
		{
			dalMatches = DAL_Play4TheGAME.Matches.GetMyInstance ();
			dalMatches.GetAllMatchesFromDB ();
			
			All = dalMatches.All.ConvertAll(x=>new Match(x.ID){MatchNo = x.MatchNo, Start = x.Start, 
					End = x.End, Venue = x.Venue, TeamID1 = x.TeamID1, TeamID2 = x.TeamID2, MatchStatus = x.MatchStatus});
		}
		
		public static Matches GetMyInstance()
		{
			if (_matches == null) 
			{
				lock (syncLock) 
				{
					//We have to use _matches==null twice as if a thread has passed through the first 
					//if test but has waited for the lock to be released after which time another 
					//thread passed which resulted in _matches not being null. So, when we enter 
					//this lock we need to recheck if _matches == null
					if (_matches == null) 
					{
						_matches = new Matches ();
					}
				}
			}
			return _matches;
		}
		
		/// <summary>
		/// A match counts as live from 10 minutes before Start until 2 hours after End, compared in
		/// local time.
		/// </summary>
		public List<int> LiveMatch()
		{
			System.TimeSpan startTime, endTime;
			System.DateTime currentTime = System.DateTime.Now;
			startTime = new TimeSpan (0, 10, 0); //10 mins
			endTime = new TimeSpan (2, 00, 00); //2 hours
			return All.Where (a=>currentTime >=  a.Start.ToLocalTime().Subtract(startTime)
				&& currentTime <= a.End.ToLocalTime().Add(endTime)
				&& a.MatchStatus == -1).Select(s=>s.ID).ToList();
			
		}
		
		/// <summary>
		/// Start is compared with UtcNow here without conversion, while LiveMatch converts to local
		/// time.
		/// </summary>
		public int NextMatch()
		{
			DateTime currentTime = DateTime.UtcNow;
			// This returns the first future match in list order, which is the earliest only when
			// the list is sorted by Start. It returns 0 when there is no future match.
			Match match = All.Where (a=>a.Start > currentTime).FirstOrDefault();
			
			if(match == null)
				return 0;
			else
				return match.ID;
		}
		
		public int NextMatch(int teamID)
		{
			DateTime currentTime = DateTime.UtcNow;
			Match match = All.Where (a=>a.Start > currentTime && (a.TeamID1 == teamID || a.TeamID2 == teamID)).FirstOrDefault();
			
			if(match == null)
				return 0;
			else
				return match.ID;
		}
		/// <param name="matchStatus">0 => match over;1 => 'match not started' ;2 => 'match in progress' ;3 => match aborted; 4 => match postponed </param>
		public void UpdateMatchStatus(int matchID, int? matchStatus)
		{
			// The in-memory match changes only when the database write succeeds, and an ID missing
			// from All is skipped.
			if (dalMatches.UpdateMatchStatus (matchID, matchStatus)) 
			{
				Match match = All.Where(a=>a.ID == matchID).FirstOrDefault();
				if(match != null)
					match.MatchStatus = matchStatus;
			}
		}
		
		public void UpdateMatchTeams(int matchID, int team1, int team2)
		{
			if (dalMatches.UpdateMatchTeams (matchID, team1, team2)) 
			{
				Match match = All.Where(a=>a.ID == matchID).FirstOrDefault();
				if (match != null) 
				{
					match.TeamID1 = team1;
					match.TeamID2 = team2;
				}
			}
		}
	}
}
