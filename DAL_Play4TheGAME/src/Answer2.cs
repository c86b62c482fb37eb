/*
 * Keeps one shared in-memory copy of the stored response to question 2 and syncs it with the
 * LastResponse table. GetMyInstance creates the instance under a lock, then loads it with the
 * static UpdateAnswer2FromDB, which writes straight into the shared _answer2 field.
 * UpdateAnswer2InDB writes the fields back. Each call opens its own connection and closes it at
 * the end; any exception is written to the console and the method returns its flag.
 */
using System;
using System.Data;
using Android.Util;
using Mono.Data.Sqlite;

namespace DAL_Play4TheGAME
{
	public class Answer2:Answer
	{
		private static Answer2 _answer2;
		private static object syncLock = new Object ();
		public float Chances;

		//this constructor assigns the question id to the answer2 object
		private Answer2():base(2)
		{
			
		}

		//This method implement the singleton pattern
		public static Answer2 GetMyInstance()
		{
			if (_answer2 == null) 
			{
				lock (syncLock) 
				{
					if (_answer2 == null) {
						// The field must be assigned before the load, because UpdateAnswer2FromDB
						// writes through _answer2 and would fail on null otherwise.
						_answer2 = new Answer2();
						UpdateAnswer2FromDB();
					}
					
				}
			}
			return _answer2;
		}

		public static bool UpdateAnswer2FromDB()
		{
			bool Updated = false;
			DBConnection dbConn = new DBConnection ();
			try 
			{
				dbConn._Connection.Open ();
				if (dbConn._Connection.State == ConnectionState.Open) 
				{
					SqliteCommand myCommand = dbConn._Connection.CreateCommand ();
					myCommand.CommandText = "SELECT MatchID, Epoch, TeamID, Chances FROM LastResponse WHERE [QuestionID] = 2;";
					SqliteDataReader returnValues = myCommand.ExecuteReader ();
					while (returnValues.Read ()) 
					{

						// Rows whose MatchID is 0 leave the fields unchanged. Since every row
						// resets the flag, the last row decides the result: a row with MatchID 5
						// followed by one with MatchID 0 keeps the first row's values but returns
						// false.
						if (Convert.ToInt32(returnValues["MatchID"]) != 0) 
						{
							_answer2.MatchID = Convert.ToInt32(returnValues["MatchID"]);
							_answer2.Epoch = Convert.ToInt32(returnValues["Epoch"]);
							_answer2.AnswerTeamID = Convert.ToInt32(returnValues["TeamID"]);
							_answer2.Chances = Convert.ToSingle(returnValues["Chances"]);
							Updated = true;
						} 
						else 
						{
							Updated = false;
						}
					}
					returnValues.Close ();
					myCommand.Dispose ();
				}
			}
			catch(Exception e)
			{
				Console.WriteLine (e.StackTrace);
				Console.WriteLine (e.Message);
			}
			if (dbConn._Connection != null && dbConn._Connection .State == ConnectionState.Open) {
				dbConn._Connection.Close ();
			}
			return Updated;
		}


		//This method updates the corresponding record in the database i.e., last response table with question id=2
		public bool UpdateAnswer2InDB()
		{
			bool Updated = false;
			DBConnection dbConn = new DBConnection ();
			try
			{
				dbConn._Connection.Open ();
				if (dbConn._Connection .State == ConnectionState.Open) 
				{
					SqliteCommand myCommand = dbConn._Connection.CreateCommand ();
					// This only updates. If no row with QuestionID 2 exists, no row is affected
					// and the method returns false.
					myCommand.CommandText = "Update LastResponse Set TeamID = $TeamID, MatchID = $MatchID, Epoch = $Epoch, Chances = $Chances WHERE QuestionID=2;";
					myCommand.Parameters.AddWithValue ("$TeamID", this.AnswerTeamID);
					myCommand.Parameters.AddWithValue ("$MatchID", this.MatchID);
					myCommand.Parameters.AddWithValue ("$Epoch", this.Epoch);
					myCommand.Parameters.AddWithValue ("$Chances", this.Chances);

					int i = myCommand.ExecuteNonQuery ();
					if (i > 0) 
					{
						Updated = true;
					}

				}
			}
			catch(Exception e)
			{
				Console.WriteLine (e.StackTrace);
				Console.WriteLine (e.Message);
			}
			if (dbConn._Connection != null && dbConn._Connection .State == ConnectionState.Open) {
				dbConn._Connection.Close ();
			}
			return Updated;
		}
	}
}
