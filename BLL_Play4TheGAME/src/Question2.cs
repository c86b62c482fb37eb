using DAL_Play4TheGAME;

namespace BLL_Play4TheGAME
{
	public class Question2: Question
	{
		private static Question2 _question2;
		private static object syncLock=new object();
		/// <summary>
		/// Only GetMyInstance assigns this, so UpdateQuestion2InDB needs that call to have run
		/// first.
		/// </summary>
		private static DAL_Play4TheGAME.Question2 dalQ2Obj;
		
		private Question2 ():base(2){}
		
		public static Question2 GetMyInstance()
		{
			if (_question2 == null) 
			{
				lock (syncLock) 
				{
					//We have to use _question2==null twice as if a thread has passed through the first 
					//if test but has waited for the lock to be released after which time another 
					//thread passed which resulted in _question2 not being null. So, when we enter 
					//this lock we need to recheck if _question2 == null
					if (_question2 == null) 
					{
						// Published only once loaded, so the unlocked check above never hands out
						// a half-loaded question.
						Question2 question2 = new Question2 ();
						dalQ2Obj = DAL_Play4TheGAME.Question2.GetMyInstance ();
						// On failure the question keeps null text and a default Timestamp, with no
						// retry.
						if (dalQ2Obj!=null && DAL_Play4TheGAME.Question2.GetUpdatedQuestion2FromDB ()) 
						{
							question2.MatchID = dalQ2Obj.MatchID;
							question2.Epoch = dalQ2Obj.Epoch;
							question2.NotificationText = dalQ2Obj.NotificationText;
							question2.Text = dalQ2Obj.Text;
							question2.Timer = dalQ2Obj.Timer;
							question2.Timestamp = dalQ2Obj.Timestamp;
						}
						_question2 = question2;
					}
				}
			}
			return _question2;
		}
		
		/// <summary>
		/// Pushes every field, so any field not set overwrites what is stored.
		/// </summary>
		public bool UpdateQuestion2InDB()
		{
			dalQ2Obj.MatchID = this.MatchID;
			dalQ2Obj.Epoch = this.Epoch;
			dalQ2Obj.Text = this.Text;
			dalQ2Obj.NotificationText = this.NotificationText;
			dalQ2Obj.Timer = this.Timer;
			dalQ2Obj.Timestamp = this.Timestamp;
			
			return dalQ2Obj.UpdateQuestion2InDB ();
		}
	}
}
