using DAL_Play4TheGAME;
using WebServices_Play4TheGAME;
using System.Collections.Generic;
using System.Linq;

namespace BLL_Play4TheGAME
{
	/// <summary>
	/// Process-wide team list, always ordered by LikesPercentage from highest to lowest.
	/// </summary>
	public class Teams
	{
		private static Teams _teams;
		private static object syncLock=new object();
		
		public List<Team> All {get; set;}
		
		DAL_Play4TheGAME.Teams dalTeams;
		
		private Teams()
		{
			dalTeams = DAL_Play4TheGAME.Teams.GetMyInstance ();
			dalTeams.GetAllTeamsFromDB ();
			// The business-layer teams are new copies, so editing them does not change the
			// data-layer objects.
			All = dalTeams.All.ConvertAll(x=>new Team(x.ID){Name = x.Name, 
					ShortName = x.ShortName, Flag = x.Flag, LikesPercentage = x.LikesPercentage, 
					GoneToNextRound = x.GoneToNextRound});
			// OrderByDescending is a stable sort, so teams with equal likes keep the data-layer
			// order.
			All = All.OrderByDescending (a=>a.LikesPercentage).ToList ();
		}
		
		public static Teams GetMyInstance ()
		{
			if (_teams == null) 
			{
				lock (syncLock) 
				{
					//We have to use _teams==null twice as if a thread has passed through the first 
					//if test but has waited for the lock to be released after which time another 
					//thread passed which resulted in _teams not being null. So, when we enter 
					//this lock we need to recheck if _teams == null
					if (_teams == null) 
					{	
						_teams = new Teams ();
					}
				}
			}
			return _teams;
		}
		
		public void UpdatePercentages(List<TeamsPercentageDataContract> listOfTeamDataContract)
		{
			// The list is rebuilt and sorted again after each data-layer change, because new
			// percentages can change the ranking.
			dalTeams.UpdatePercentages (listOfTeamDataContract);
			All = dalTeams.All.ConvertAll(x=>new Team(x.ID){Name = x.Name, 
					ShortName = x.ShortName, Flag = x.Flag, LikesPercentage = x.LikesPercentage, 
					GoneToNextRound = x.GoneToNextRound});
			All = All.OrderByDescending (a=>a.LikesPercentage).ToList ();
		}
		
		/// <summary>
		/// Each of these methods rebuilds the list, so any Team reference taken from All before the
		/// call goes stale.
		/// </summary>
		public void MovedToNextRound(List<int> teamIds)
		{
			dalTeams.MovedToNextRound (teamIds);
			All = dalTeams.All.ConvertAll(x=>new Team(x.ID){Name = x.Name, 
					ShortName = x.ShortName, Flag = x.Flag, LikesPercentage = x.LikesPercentage, 
					GoneToNextRound = x.GoneToNextRound});
			All = All.OrderByDescending (a=>a.LikesPercentage).ToList ();
		}
		
		public void NotMovedToNextRound(List<int> teamIds)
		{
			dalTeams.NotMovedToNextRound (teamIds);
			All = dalTeams.All.ConvertAll(x=>new Team(x.ID){Name = x.Name, 
					ShortName = x.ShortName, Flag = x.Flag, LikesPercentage = x.LikesPercentage, 
					GoneToNextRound = x.GoneToNextRound});
			All = All.OrderByDescending (a=>a.LikesPercentage).ToList ();
		}
	}
}
