using Android.Util;
using Mono.Data.Sqlite;

namespace DAL_Play4TheGAME
{
	/// <summary>
	/// Base for the per-question answer singletons; the question id is fixed by the subclass
	/// constructor and every other field starts at zero until loaded.
	/// </summary>
	public class Answer
	{
		//This is the question id field
		public int QuestionID { get; set; }
		//This is the team id which the user has choosen
		public int AnswerTeamID { get; set; }
		//This is the match id which the answer has been given for
		public int MatchID { get; set; }
		//The epoch at which the response was sent
		public int Epoch {get;set;}

		//Task of this method: In order to create an answer class properly it is mandatory for it to be intialized with the QuestionID.
		public Answer(int questionID)
		{
			QuestionID = questionID;
		}
	}
}
