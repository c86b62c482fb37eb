using System;
using Android.Content;
using Android.Content.Res;
using Android.App;
using System.Data;
using Android.Util;
using Mono.Data.Sqlite;
using Android.Widget;
using System.Xml.Serialization;

namespace DAL_Play4TheGAME
{
	/*This class represents the Question1
	--Inherits from the Question class, passes QuestionID=1
	--The constructor of the class is marked private because only one instance can be available throughout the App
	--We call the GetUpdatedQuestion1FromDB method so as to update the instance fields by fetching the data from the DB
 	--We also define two methods here, the first method which implements the singleton behavior as stated above. 
	--The second method queries the DB and updates the fields in the current class instance
	*/
	public class Question1:Question
	{
		/// <summary>
		/// Single shared instance; fields stay at their defaults until GetUpdatedQuestion1FromDB
		/// finds a row.
		/// </summary>
		private static Question1 _question1;
		private static object syncLock = new Object ();

		//This method does the following tasks: 
		//Invokes the base class constructor using the base keyword with the QuestionID as 1.
		// This constructor is marked private
		private Question1():base(1)
		{
		}
		//Task of this method is to implement the singleton pattern, so that one instance of the class available throughout the app
		public static Question1 GetMyInstance()
		{
			if (_question1 == null) {  
				lock (syncLock) 
				{  
					if (_question1 == null) {    
						_question1 = new Question1();
						// Runs after the instance is assigned because the static loader writes
						// into _question1; it would fail on null if called earlier.
						GetUpdatedQuestion1FromDB();
					}
					
				}
			}
			return _question1;
		}

		//This method queries the DB for the Question which corresponds to Question1  
		//The values corresponding to that record is set to the fields in the current class instance
		public static bool GetUpdatedQuestion1FromDB()
		{
			bool Updated = false;
			DBConnection dbConn = new DBConnection ();
			try
			{
				dbConn._Connection.Open ();
				if (dbConn._Connection .State == ConnectionState.Open) 
				{
					SqliteCommand myCommand = dbConn._Connection.CreateCommand ();
					myCommand.CommandText = "SELECT * FROM QuestionForMe WHERE QuestionID=1";
					SqliteDataReader returnValues = myCommand.ExecuteReader ();
					// A missing row leaves the fields unchanged; with several rows, the last one
					// wins.
					while (returnValues.Read ()) 
					{
						// Values from earlier rows are already set when a later Convert fails, so
						// a row can be loaded only in part.
						_question1.MatchID=Convert.ToInt32(returnValues["MatchID"]);
						_question1.Epoch=Convert.ToInt32(returnValues["Epoch"]);
						_question1.Timer= returnValues["Timer"].ToString();
						_question1.NotificationText=returnValues["NotificationText"].ToString();
						_question1.Text=returnValues["QuestionText"].ToString();
						_question1.Timestamp=Convert.ToDateTime(returnValues["Timestamp"]);
						Updated = true;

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
			return Updated;
		}


		//Following method updates the DB with the current question instance data
		public bool UpdateQuestion1InDB()
		{
			bool Updated = false;
			DBConnection dbConn = new DBConnection ();
			try
			{
				dbConn._Connection.Open ();
				if (dbConn._Connection .State == ConnectionState.Open) 
				{
					SqliteCommand myCommand = dbConn._Connection.CreateCommand ();
					// Updates the existing QuestionID 1 row only; if that row is missing, nothing
					// is written and false is returned.
					myCommand.CommandText = "Update QuestionForMe Set Epoch = $Epoch , MatchID = $MatchID , QuestionText=$QuestionText, NotificationText = $NotificationText , Timer=$Timer, Timestamp=$Timestamp WHERE QuestionID=1 ;";
					myCommand.Parameters.AddWithValue ("$Epoch", this.Epoch);
					myCommand.Parameters.AddWithValue ("$MatchID", this.MatchID);
					myCommand.Parameters.AddWithValue ("$QuestionText", this.Text);
					myCommand.Parameters.AddWithValue ("$NotificationText", this.NotificationText);
					myCommand.Parameters.AddWithValue ("$Timer", this.Timer);
					// The DateTime is passed to the provider, which controls how it is stored and
					// therefore how the Convert.ToDateTime read parses it.
					myCommand.Parameters.AddWithValue ("$Timestamp", this.Timestamp);

					int i = myCommand.ExecuteNonQuery ();
					if (i > 0) 
					{
						Updated=true;
					}
				}
			}
			catch(Exception e)
			{
				Console.WriteLine (e.StackTrace);
				Console.WriteLine (e.Message);
			}
			if (dbConn._Connection != null && dbConn._Connection.State == ConnectionState.Open) 
			{
				dbConn._Connection.Close ();
			}
			return Updated;
		}


	}
}
