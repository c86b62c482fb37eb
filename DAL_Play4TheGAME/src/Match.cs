using System;
using System.Data;
using Android.Util;
using Mono.Data.Sqlite;
using System.Linq;

namespace DAL_Play4TheGAME
{
	/* This class represents a match in a series.
	 */
	public class Match
	{
		/// <summary>
		/// MatchID primary value; set only by the constructor and used as the key in every query.
		/// </summary>
		public int ID{ get; set; }
		public string MatchNo { get; set; }
		public string Venue { get; set; }
		public DateTime Start { get; set; }
		public DateTime End { get; set; }
		public int TeamID1 { get; set; }
		public int TeamID2 { get; set; }
		/// <summary>
		/// Null means no result is stored; the code comments give 0 for a draw, 1 for team 1 and 2
		/// for team 2.
		/// </summary>
		public int? MatchStatus { get; set; }

		//This is the ctor of the Match class, it takes the match id
		public Match(int matchID)
		{
			ID=matchID;
		}

		//This method updates the given match status in the DB.
		//The method uses the match ID and MatchStatus (0 for draw, 1 for team 1, 2 for team 2) of the instance and updates the field in the DB
		public bool UpdateMatchStatus()
		{
			bool check=false;
			DBConnection dbConn=new DBConnection();
			try
			{
				//open the connection
				dbConn._Connection.Open ();
				if (dbConn._Connection .State == ConnectionState.Open) 
				{
					SqliteCommand myCommand = dbConn._Connection.CreateCommand ();
					// Writes only the WinningTeam column; a null MatchStatus is passed through as
					// the parameter value.
					myCommand.CommandText = "Update Match Set [WinningTeam]=$WinningTeam Where MatchID=$MatchID;";
					myCommand.Parameters.AddWithValue ("$WinningTeam", MatchStatus);
					myCommand.Parameters.AddWithValue ("$MatchID", ID);
					int i = myCommand.ExecuteNonQuery ();
					if (i > 0) 
					{
						check = true;
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine (e.StackTrace);
				Console.WriteLine (e.Message);
			}
			if (dbConn._Connection != null && dbConn._Connection.State == ConnectionState.Open) 
			{
				dbConn._Connection.Close ();
			}
			return check;
		}

		//Method to update the given match teams in the DB
		public bool UpdateMatchTeams()
		{
			bool check = false;
			DBConnection dbConn = new DBConnection ();
			try
			{
				//open the connection
				dbConn._Connection.Open ();
				if (dbConn._Connection .State == ConnectionState.Open) 
				{
					SqliteCommand myCommand = dbConn._Connection.CreateCommand ();
					myCommand.CommandText = "Update Match Set [Team1]=$Team1, [Team2] = $Team2 Where MatchID=$MatchID;";
					myCommand.Parameters.AddWithValue ("$Team1", TeamID1);
					myCommand.Parameters.AddWithValue ("$Team2", TeamID2);
					myCommand.Parameters.AddWithValue ("$MatchID", ID);
					int i = myCommand.ExecuteNonQuery ();
					if (i > 0) 
					{
						check = true;
					}

				}
			}
			catch (Exception e)
			{
				Console.WriteLine (e.StackTrace);
				Console.WriteLine (e.Message);
			}
			if (dbConn._Connection != null && dbConn._Connection.State == ConnectionState.Open) 
			{
				dbConn._Connection.Close ();
			}
			return check;
		}

		/// <summary>
		/// Reloads every field for ID and returns true only if a row was found; with no row, the
		/// current values stay as they are.
		/// </summary>
		public bool UpdateMeFromDB()
		{
			bool check=false;
			DBConnection dbConn=new DBConnection();
			try
			{
				//open the connection
				dbConn._Connection.Open ();
				if (dbConn._Connection .State == ConnectionState.Open) 
				{
					SqliteCommand myCommand = dbConn._Connection.CreateCommand ();
					myCommand.CommandText = "SELECT * FROM Match Where [MatchID]=$MatchId;";
					myCommand.Parameters.AddWithValue ("$MatchId", ID);
					SqliteDataReader returnValues = myCommand.ExecuteReader ();
					while (returnValues.Read ()) 
					{

						//Set the instance fields with the new data from the DB
						MatchNo = returnValues ["MatchNo"].ToString();
						Venue = returnValues ["Venue"].ToString();
						Start = Convert.ToDateTime(returnValues ["Start"]);
						// The column is declared as "[End]", so its name keeps the brackets but not
						// the quotes.
						End = Convert.ToDateTime(returnValues ["[End]"]);
						// A NULL team column reads as 0, so 0 stands for a team that is not set.
						TeamID1 = returnValues["Team1"]!= DBNull.Value ? Convert.ToInt32(returnValues["Team1"]) : 0;
						TeamID2 = returnValues["Team2"]!= DBNull.Value ? Convert.ToInt32(returnValues["Team2"]) : 0;
						// Going through a string lets a NULL WinningTeam become a null MatchStatus
						// instead of failing in Convert.
						var status = returnValues["WinningTeam"]!= DBNull.Value ? returnValues["WinningTeam"].ToString() : null;
						MatchStatus = status == null ? (int?)null : Convert.ToInt32(status);
						check = true;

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
			if (dbConn._Connection != null && dbConn._Connection.State == ConnectionState.Open) 
			{
				dbConn._Connection.Close ();
			}
			return check;
		}

	}
}
