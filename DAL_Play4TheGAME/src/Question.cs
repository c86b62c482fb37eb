using System;
using Android.Content;
using Android.Content.Res;
using Android.App;
using Android.Util;
using Mono.Data.Sqlite;
using Android.Widget;
using System.Xml.Serialization;

namespace DAL_Play4TheGAME
{
	/*This class represents a question
	Properties: 
	1)QuestionID : Primary key which uniquely identifies a question
	2)MatchID: This is the match to which this question corresponds to
	3)Timer: This is the timer in sec after which the question should be asked
	4)Epoch: This field is to identify an instance of the question
	5)NotificationText: Text message which should be displayed as part of the Alert dialog
	6)Text: The body of the question

	We do not have any methods in this class because the properties are more specific to what is defined in the corresponding child classes. 
	The child classes of Question are Question1 and Question2
	We distinctly separated (and did not create a generic type of question instance) because a question is more specific and is not intended to be a base collection class for questions.
	*/
	public class Question
	{
		//Fileds
		public int QuestionID { get; set; }
		/// <summary>
		/// Question fields filled from the QuestionForMe table by the Question1 and Question2
		/// singletons.
		/// </summary>
		public int MatchID { get; set; }
		/// <summary>
		/// Kept as text exactly as stored; this layer never parses it.
		/// </summary>
		public string Timer { get; set; }
		/// <summary>
		/// Identifies one instance of the question, as the code comment says; it is stored and
		/// written back unchanged.
		/// </summary>
		public int Epoch { get; set; }
		public string NotificationText { get; set; }
		public string Text { get; set; }
		/// <summary>
		/// Read with Convert.ToDateTime, so a stored value that cannot be parsed makes the whole
		/// load fail at that point.
		/// </summary>
		public DateTime Timestamp { get; set; }

		//This method takes the question id as args and assigns it to the questionID we use this because we want other class(derived class)
		//access this property
		public Question(int questionID)
		{
			// The id is set once here; the subclasses pass a fixed 1 or 2.
			QuestionID=questionID;
		}

	}//Question class
}
