using System;
using System.Data;
using Android.Util;
using Mono.Data.Sqlite;
using System.Linq;

namespace DAL_Play4TheGAME
{
	public class Answer1:Answer
	{
		/// <summary>
		/// Single shared instance; it is created on first use and never replaced.
		/// </summary>
		private static Answer1 _answer1;
		private static object syncLock = new Object ();

		//This method does the following tasks: 
		//Invokes the base class constructor using the base keyword with the QuestionID as 1.
		// This constructor is marked private
		//Calls the UpdateAnswer1FromDB method to retrieve data from the DB
		private Answer1():base(1)
		{
			// The load runs inside the constructor, so the first GetMyInstance call pays for a
			// database read, and a failed read leaves MatchID, Epoch and AnswerTeamID at zero.
			UpdateAnswer1FromDB ();
		}
		//Task of this method is to implement the singleton pattern, so that one instance of the class available throughout the app
		public static Answer1 GetMyInstance()
		{
			// The outer check skips the lock once the instance exists; the inner check stops two
			// threads that both saw null from building two instances.
			if (_answer1 == null) {  
				lock (syncLock) 
				{  
					if (_answer1 == null) {    
						_answer1 = new Answer1();
					}
					
				}
			}
			return _answer1;
		}

		//This method queries the DB for an answer corresponding to this answer object with question ID=1 
		//The values corresponding to that record is set to the fields in the current class instance
		//Check if the database is available and opened.
		//Execute the Select query and set the fields
		//If the operation is successful then return true otherwise false
		public bool UpdateAnswer1FromDB()
		{
			// Stays false when no row matches or any exception occurs, so callers cannot tell an
			// empty table from an error.
			bool check = false;
			DBConnection dbConn = new DBConnection ();
			try
			{
				//open the connection
				dbConn._Connection.Open ();
				//If the DB is open then execute the query
				if (dbConn._Connection .State == ConnectionState.Open) 
				{
					//Create the SQLite command
					SqliteCommand myCommand = dbConn._Connection.CreateCommand ();
					//Assign the Select command
					myCommand.CommandText = "SELECT MatchID, Epoch, TeamID FROM LastResponse WHERE [QuestionID] = 1 AND Epoch IN (Select MAX(Epoch) from LastResponse WHERE [QuestionID] = 1);";
					//Execute the Select command and assign the result to returnValues object
					SqliteDataReader returnValues = myCommand.ExecuteReader ();
					//While the returnValues has next row
					while (returnValues.Read ())
					{
						//Set the fields 
						this.QuestionID = 1;
						// If several rows share the highest Epoch, the loop keeps overwriting and
						// the last row read wins.
						this.MatchID = Convert.ToInt32(returnValues["MatchID"]);
						this.Epoch = Convert.ToInt32(returnValues["Epoch"]);
						this.AnswerTeamID = Convert.ToInt32(returnValues["TeamID"]);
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
			// The connection is closed here rather than in a finally block, and this step also
			// runs after a caught exception.
			if (dbConn._Connection != null && dbConn._Connection.State == ConnectionState.Open) 
			{
				dbConn._Connection.Close ();
			}
			return check;
		}


		/// <summary>
		/// Appends a new LastResponse row for question 1 with Chances fixed at zero; earlier rows
		/// are kept, and the latest one is found by the highest Epoch.
		/// </summary>
		public bool InsertAnswer1InDB()
		{
			bool check = false;
			DBConnection dbConn = new DBConnection ();
			try
			{
				dbConn._Connection.Open ();
				if (dbConn._Connection .State == ConnectionState.Open) 
				{
					SqliteCommand myCommand = dbConn._Connection.CreateCommand ();
					myCommand.CommandText = "INSERT INTO LastResponse ([QuestionID], [TeamID], [MatchID], [Epoch],[Chances]) VALUES($QuestionID, $TeamID, $MatchID, $Epoch,$Chances);";
					myCommand.Parameters.AddWithValue ("$QuestionID", 1);
					myCommand.Parameters.AddWithValue ("$TeamID", this.AnswerTeamID);
					myCommand.Parameters.AddWithValue ("$MatchID", this.MatchID);
					myCommand.Parameters.AddWithValue ("$Epoch", this.Epoch);
					myCommand.Parameters.AddWithValue ("$Chances", 0.0f);

					// ExecuteNonQuery returns the number of rows changed; one inserted row gives 1
					// and so true.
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
	}
}
