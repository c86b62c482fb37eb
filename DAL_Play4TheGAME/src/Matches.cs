using System;
using System.Data;
using Android.Util;
using Mono.Data.Sqlite;
using System.Collections.Generic;
using System.Linq;

namespace DAL_Play4TheGAME
{
	/// <summary>
	/// Shared cache of every match row; callers edit matches through it so the list and the
	/// database stay the same.
	/// </summary>
	public class Matches
	{
		private static Matches _matches;
		private static object syncLock = new Object ();
		public List<Match> All{ get;set;}

		//This method does the following tasks: 
		//1)Initializes the All list
		//2)Gets all the matches from the DB
		private Matches()
		{
			//Create a new match list
			this.All = new List<Match>();
			//Update the matches collection All from DB
			GetAllMatchesFromDB();
		}

		//Task of this method is to implement the singleton pattern, so that one instance of the class available throughout the app
		public static Matches GetMyInstance()
		{
			if (_matches == null) {  
				lock (syncLock) 
				{  
					if (_matches == null) {    
						// The constructor loads all matches, so the first call reads the whole
						// Match table.
						_matches = new Matches();
					}

				}
			}
			return _matches;
		}

		//This method queries the DB for the all matches
		//If the list already contains instances then the instances are first cleared from that list and proceded
		public void GetAllMatchesFromDB()
		{
			//Clear the list object
			All.Clear ();

			//Create a DB connection object using DBConnection class
			DBConnection dbConn=new DBConnection();
			//Open the connection
			try
			{
				//open the connection
				dbConn._Connection.Open ();
				if (dbConn._Connection .State == ConnectionState.Open) 
				{
					SqliteCommand myCommand = dbConn._Connection.CreateCommand ();
					// The quoted bracketed End column is selected by position, which is why it is
					// read as index 4 below; changing the column order breaks that read.
					myCommand.CommandText = "SELECT MatchID, MatchNO, Start,Venue,\"[End]\", Team1, Team2, WinningTeam FROM Match ";
					SqliteDataReader returnValues = myCommand.ExecuteReader ();
					while (returnValues.Read ()) 
					{
						//Create a new match object and pass the matchid as a arg
						Match match=new Match(Convert.ToInt32(returnValues["MatchID"]));
						//Set the properties of the match object
						match.MatchNo = returnValues ["MatchNo"].ToString();
						match.Venue = returnValues ["Venue"].ToString();
						match.Start = Convert.ToDateTime(returnValues ["Start"]);
						match.End = Convert.ToDateTime(returnValues [4]);
						match.TeamID1 = returnValues["Team1"]!= DBNull.Value ? Convert.ToInt32(returnValues["Team1"]) : 0;
						match.TeamID2 = returnValues["Team2"]!= DBNull.Value ? Convert.ToInt32(returnValues["Team2"]) : 0;
						var status = returnValues["WinningTeam"]!= DBNull.Value ? returnValues["WinningTeam"].ToString() : null;
						match.MatchStatus = status == null ? (int?)null : Convert.ToInt32(status);
						All.Add(match);
					}
					returnValues.Close ();
					myCommand.Dispose ();

				}
			}
			catch (Exception e)
			{
				Console.WriteLine (e.StackTrace);
				Console.WriteLine (e.Message);
			}
			// A failure partway through leaves All holding only the rows read so far, because the
			// list was cleared first.
			if (dbConn._Connection != null && dbConn._Connection.State == ConnectionState.Open) 
			{
				dbConn._Connection.Close ();
			}

		}

		/// <summary>
		/// Returns false when the id is not in the cached list; the change is not sent to the
		/// database.
		/// </summary>
		public bool UpdateMatchStatus(int matchID, int? matchStatus)
		{
			bool check = false;
			//the below statement has the linq expressions
			Match curMatch=All.Where(a=>a.ID==matchID).FirstOrDefault();
			if (curMatch != null) 
			{
				//Set the match status
				curMatch.MatchStatus = matchStatus;
				//Update the match status in the DB
				if(curMatch.UpdateMatchStatus())
				{
					check = true;
				}
			}
			return check;
		}

		public bool UpdateMatchTeams(int matchID, int team1, int team2)
		{
			bool check = false;
			//Below statements contain LINQ queries
			Match curMatch= All.Where (a=>a.ID==matchID).FirstOrDefault ();
			if (curMatch != null) 
			{
				// Like the status update, the cache is changed even if the database write then
				// fails.
				curMatch.TeamID1 = team1;
				curMatch.TeamID2 = team2;
				if (curMatch.UpdateMatchTeams()) 
				{
					check = true;
				}
			}
			return check;
		}

	}
}
