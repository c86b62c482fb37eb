/*
 * Holds a question's match, epoch, timer, texts and timestamp; Question1 and Question2 pass IDs 1
 * and 2 and copy these fields to and from their data-layer objects.
 */
using System;

namespace BLL_Play4TheGAME
{
	public class Question
	{
		public int QuestionID{get;set;}
		public int MatchID{get;set;}
		public string Timer{get;set;}
		public int Epoch{get;set;}
		public string NotificationText{get;set;}
		public string Text{get;set;}
		
		public DateTime Timestamp {get;set;}
		
		public Question (int questionID)
		{
			QuestionID = questionID;
		}
	}
}
