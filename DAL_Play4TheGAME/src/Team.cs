using System;
using System.Data;
using Android.Util;
using Mono.Data.Sqlite;
using System.Linq;

namespace DAL_Play4TheGAME
{
	/// <summary>
	/// One Team row; ID is the key, and the other fields stay at their defaults until
	/// UpdateMeFromDB finds a row.
	/// </summary>
	public class Team
	{
		//Unique team ID
		public int ID {get;set;}
		//Full name of the team
		public string Name {get;set;}
		//Short name for the team
		public string ShortName {get;set;}
		//BAse64encoded flag image
		public string Flag {get;set;}
		//The current percentage of users choosing this team
		public int LikesPercentage{ get;set;}
		//true if this team has moved to the next round, else false
		public bool GoneToNextRound { get; set; }

		//This method is arguarnted ctor of the class
		public Team(int id)
		{
			// Only ID is set; the other fields need UpdateMeFromDB before use.
			this.ID=id;
		}

		//This method updates the team instance with the corresponding record in the DB
		//Check if a record with the TeamId exists in the DB and sets the following fields 
		//in the instance fields: 
		//Name, ShortName, Flag, LikesPercentage, GoneToNextRound
		//If this record exists and the instance values are set it returns true, else false
		public bool UpdateMeFromDB()
		{
			// Stays false when no team row matches or an exception occurs.
			bool check=false;
			DBConnection dbConn=new DBConnection();
			try
			{
				//open the connection
				dbConn._Connection.Open ();
				if (dbConn._Connection .State == ConnectionState.Open) 
				{
					SqliteCommand myCommand = dbConn._Connection.CreateCommand ();
					myCommand.CommandText = "SELECT * FROM Team Where [TeamID]=$TeamId;";
					myCommand.Parameters.AddWithValue ("$TeamId", ID);
					SqliteDataReader returnValues = myCommand.ExecuteReader ();
					while (returnValues.Read ()) 
					{
						//Set the instance fields with the new data from the DB
						Name = returnValues ["TeamName"].ToString();
						ShortName = returnValues ["ShortName"].ToString();
						Flag = returnValues ["Flag"].ToString();
						// Convert.ToInt32 throws on a NULL Percentage, so loading stops partway
						// and the later fields keep their old values.
						LikesPercentage = Convert.ToInt32(returnValues ["Percentage"]);
						// Reads the stored flag with Convert.ToBoolean, so 0 gives false and any
						// other number gives true.
						GoneToNextRound = Convert.ToBoolean (returnValues ["GoneToNextRound"]);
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

		//This method updates the team percentage which has beed answered by the clients
		public bool UpdateTeamPercentage(int percentage)
		{
			// Only the database is changed; LikesPercentage on this instance keeps its old value
			// until it is reloaded.
			bool check = false;
			DBConnection dbConn=new DBConnection();
			try
			{
				dbConn._Connection.Open ();
				if (dbConn._Connection .State == ConnectionState.Open) 
				{
					SqliteCommand myCommand = dbConn._Connection.CreateCommand ();
					myCommand.CommandText = "UPDATE [Team] SET [Percentage]=$Percentage Where [TeamID]=$TeamID";
					// The value is written unchecked, so anything outside 0 to 100 is stored as
					// given.
					myCommand.Parameters.AddWithValue ("$Percentage", percentage);
					myCommand.Parameters.AddWithValue ("$TeamID", ID);
					int i = myCommand.ExecuteNonQuery ();
					if (i > 0) 
					{
						check = true;
					}
				}

			}
			catch(Exception e)
			{
				// Only the stack trace is logged here, not the message.
				Console.WriteLine (e.StackTrace);
			}
			if (dbConn._Connection != null && dbConn._Connection.State == ConnectionState.Open) 
			{
				dbConn._Connection.Close ();
			}
			return check;

		}

		//This method tells which teams have moved to the next round by updating the DB
		public bool MovedToNextRound()
		{
			// Stores 1 in GoneToNextRound, but this instance's GoneToNextRound property is not
			// changed.
			bool check = false;
			DBConnection dbConn=new DBConnection();
			try
			{
				dbConn._Connection.Open ();
				if (dbConn._Connection .State == ConnectionState.Open) 
				{
					SqliteCommand myCommand = dbConn._Connection.CreateCommand ();
					// Running it again on the same team still changes one row and returns true.
					myCommand.CommandText = "UPDATE [Team] SET GoneToNextRound = 1 Where [TeamID]=$TeamID";
					myCommand.Parameters.AddWithValue ("$TeamID", ID);
					int i = myCommand.ExecuteNonQuery ();
					if (i > 0) 
					{
						check = true;
					}
				}

			}
			catch(Exception e)
			{
				Console.WriteLine (e.StackTrace);
			}
			if (dbConn._Connection != null && dbConn._Connection.State == ConnectionState.Open) 
			{
				dbConn._Connection.Close ();
			}
			return check;

		}

		//This metod tells whcih teams have not moved to the next round
		public bool NotMovedToNextRound()
		{
			// Stores 0 in GoneToNextRound; as with MovedToNextRound, the in-memory property is
			// left as it is.
			bool check = false;
			DBConnection dbConn=new DBConnection();
			try
			{
				dbConn._Connection.Open ();
				if (dbConn._Connection .State == ConnectionState.Open) 
				{
					SqliteCommand myCommand = dbConn._Connection.CreateCommand ();
					myCommand.CommandText = "UPDATE [Team] SET GoneToNextRound = 0 Where [TeamID]=$TeamID";
					myCommand.Parameters.AddWithValue ("$TeamID", ID);
					int i = myCommand.ExecuteNonQuery ();
					// False means no team has this ID or an exception was caught.
					if (i > 0) 
					{
						check = true;
					}
				}

			}
			catch(Exception e)
			{
				Console.WriteLine (e.StackTrace);
			}
			if (dbConn._Connection != null && dbConn._Connection.State == ConnectionState.Open) 
			{
				dbConn._Connection.Close ();
			}
			return check;


		}

	}
}
