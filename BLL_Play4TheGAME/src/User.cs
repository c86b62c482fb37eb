using DAL_Play4TheGAME;

namespace BLL_Play4TheGAME
{
	/// <summary>
	/// Process-wide profile of the current player, built once from the data layer and then kept in
	/// step by the update methods below.
	/// </summary>
	public class User
	{
		private static User _User;
		private static DAL_Play4TheGAME.User dalUserObj;
		
		private static object syncLock=new object();
		
		public string ID{get;set;}
		public string Name{get;set;}
		public int Score{get;set;}
		public int Rank{get;set;}
		
		public Team FavTeam{get; set;}
		
		private User ()
		{
		}
		
		public static User GetMyInstance()
		{
			// The data-layer object is fetched on every call, even after the profile exists, so
			// later updates use the latest one.
			dalUserObj = DAL_Play4TheGAME.User.GetMyInstance ();
			
			if (_User == null) 
			{
				lock (syncLock) 
				{
					//We have to use _User==null twice as if a thread has passed through the first 
					//if test but has waited for the lock to be released after which time another 
					//thread passed which resulted in _User not being null. So, when we enter 
					//this lock we need to recheck if _User == null
					if (_User == null) 
					{
						_User = new User ();
						
						// If the data layer returns null or the load fails, the instance still
						// gets created with default ID, name, score and rank and a null FavTeam,
						// and it is never reloaded.
						if(dalUserObj!=null && dalUserObj.UpdateUserFromDB())
						{
							_User.ID = dalUserObj.ID;
							_User.Name = dalUserObj.Name;
							_User.Score = dalUserObj.Score;
							_User.Rank = dalUserObj.Rank;
							
							_User.FavTeam = new Team (dalUserObj.FavTeamID); 
							// Without this call FavTeam would carry only its ID, with no name,
							// flag or likes.
							_User.FavTeam.WhoAmI();
							
						}
					}
				}
			}
			return _User;
		}
		
		public bool InsertUser(string iD, string name)
		{
			dalUserObj = DAL_Play4TheGAME.User.GetMyInstance ();
			if (dalUserObj.InsertUser (iD, name)) 
			{
				this.ID = iD;
				this.Name = name;
				// This team is never loaded with WhoAmI, so only its ID is set.
				this.FavTeam = new Team (0); //Pass 0 indicating that the team does not exist in teams table DB
				return true;
			}
			// Clearing the instance makes the next GetMyInstance build a fresh profile from the
			// database.
			_User = null;
			return false;
		}
		
		/// <summary>
		/// The in-memory fields change only when the database write succeeds.
		/// </summary>
		public bool UpdateScore(string iD, int score, int rank)	 
		{
			dalUserObj = DAL_Play4TheGAME.User.GetMyInstance ();
			if (dalUserObj.UpdateScore (iD, score, rank)) 
			{
				this.ID = iD;
				this.Score = score;
				this.Rank = rank;
				return true;
			}
			return false;
		}
		
		public bool UpdateFavTeam(string iD, int teamId)
		{
			dalUserObj = DAL_Play4TheGAME.User.GetMyInstance ();
			if (dalUserObj.UpdateFavTeamId (iD, teamId)) 
			{
				this.FavTeam = new Team (teamId);
				this.FavTeam.WhoAmI ();
				return true;
			}
			return false;
		}
	}
}
