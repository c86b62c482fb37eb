using DAL_Play4TheGAME;

namespace BLL_Play4TheGAME
{
	public class Question1: Question
	{
		private static Question1 _question1;
		private static object syncLock=new object();
		/// <summary>
		/// Only GetMyInstance assigns this, so UpdateQuestion1InDB needs that call to have run
		/// first.
		/// </summary>
		private static DAL_Play4TheGAME.Question1 dalQ1Obj;
		
		private Question1 ():base(1){}
		
		public static Question1 GetMyInstance()
		{
			if (_question1 == null) 
			{
				lock (syncLock) 
				{
					//We have to use _question1==null twice as if a thread has passed through the first 
					//if test but has waited for the lock to be released after which time another 
					//thread passed which resulted in _question1 not being null. So, when we enter 
					//this lock we need to recheck if _question1 == null
					if (_question1 == null) 
					{
						// Published only once loaded, so the unlocked check above never hands out
						// a half-loaded question.
						Question1 question1 = new Question1 ();
						dalQ1Obj = DAL_Play4TheGAME.Question1.GetMyInstance ();
						// On failure the question keeps null text and a default Timestamp, with no
						// retry.
						if (dalQ1Obj!=null && DAL_Play4TheGAME.Question1.GetUpdatedQuestion1FromDB ()) 
						{
							question1.MatchID = dalQ1Obj.MatchID;
							question1.Epoch = dalQ1Obj.Epoch;
							question1.NotificationText = dalQ1Obj.NotificationText;
							question1.Text = dalQ1Obj.Text;
							question1.Timer = dalQ1Obj.Timer;
							question1.Timestamp = dalQ1Obj.Timestamp;
						}
						_question1 = question1;
					}
				}
			}
			return _question1;
		}
		
		/// <summary>
		/// Pushes every field, so any field not set overwrites what is stored.
		/// </summary>
		public bool UpdateQuestion1InDB()
		{
			dalQ1Obj.MatchID = this.MatchID;
			dalQ1Obj.Epoch = this.Epoch;
			dalQ1Obj.Text = this.Text;
			dalQ1Obj.NotificationText = this.NotificationText;
			dalQ1Obj.Timer = this.Timer;
			dalQ1Obj.Timestamp = this.Timestamp;
			
			return dalQ1Obj.UpdateQuestion1InDB ();
		}
	}
}
