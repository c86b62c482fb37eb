/*
 * Wraps a data-layer team of the same ID; WhoAmI reloads it from the database and copies name,
 * short name, flag, like percentage and next-round flag across.
 */
using WebServices_Play4TheGAME;

namespace BLL_Play4TheGAME
{
	public class Team
	{
		public int ID{get;set;}
		public string Name{get;set;}
		public string ShortName{get;set;}
		public string Flag{get;set;}
		public int LikesPercentage{get;set;}
		public bool GoneToNextRound{get;set;}
		
		private DAL_Play4TheGAME.Team team;
		
		public Team (int id)
		{
			ID = id;
			team = new DAL_Play4TheGAME.Team (this.ID);
		}
		
		/// <summary>
		/// Properties stay at defaults until this runs; Teams fills them directly instead, while
		/// User calls it for the favourite team.
		/// </summary>
		public void WhoAmI()
		{
			team.UpdateMeFromDB ();
			Name = team.Name;
			ShortName = team.ShortName;
			Flag = team.Flag;
			LikesPercentage = team.LikesPercentage;
			GoneToNextRound = team.GoneToNextRound;
		}
	}
}
