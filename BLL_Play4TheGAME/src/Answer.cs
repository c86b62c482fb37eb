/*
 * Four integer fields; the constructor sets QuestionID, which Answer1 and Answer2 fix at 1 and 2.
 */
namespace BLL_Play4TheGAME
{
	public class Answer
	{
		public int QuestionID{get;set;}
		public int AnswerTeamID{get;set;}
		public int MatchID{get;set;}
		public int Epoch{get;set;}
		
		public Answer (int questionID)
		{
			QuestionID = questionID;
		}
	}
}
