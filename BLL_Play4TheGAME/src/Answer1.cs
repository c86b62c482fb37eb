using DAL_Play4TheGAME;

namespace BLL_Play4TheGAME
{
	/// <summary>
	/// This class has only one object because one can NEVER change the past
	/// </summary>
	public class Answer1: Answer
	{
		/// <summary>
		/// dalAns1Obj is assigned only on the first GetMyInstance, so InsertAnswer1InDB needs that
		/// call to have run first.
		/// </summary>
		private static DAL_Play4TheGAME.Answer1 dalAns1Obj;
		private static Answer1 _answer1;
		private static object syncLock=new object();
		
		private Answer1 ():base(1){}
		
		public static Answer1 GetMyInstance()
		{
			if (_answer1 == null) 
			{
				lock (syncLock) 
				{
					//We have to use _answer1==null twice as if a thread has passed through the first 
					//if test but has waited for the lock to be released after which time another 
					//thread passed which resulted in _answer1 not being null. So, when we enter 
					//this lock we need to recheck if _answer1 == null
					if (_answer1 == null) 
					{
						// Built in a local and published only once loaded, so the unlocked check
						// above never hands out a half-loaded answer.
						Answer1 answer1 = new Answer1 ();
						dalAns1Obj = DAL_Play4TheGAME.Answer1.GetMyInstance ();
						// If loading fails, the answer keeps default IDs and Epoch 0 and is never
						// loaded again.
						if (dalAns1Obj!=null && dalAns1Obj.UpdateAnswer1FromDB ()) 
						{
							answer1.AnswerTeamID = dalAns1Obj.AnswerTeamID;
							answer1.Epoch = dalAns1Obj.Epoch;
							answer1.MatchID = dalAns1Obj.MatchID;
						}
						_answer1 = answer1;
					}
				}
			}
			return _answer1;
		}
		
		public bool InsertAnswer1InDB()
		{
			dalAns1Obj.MatchID = this.MatchID;
			dalAns1Obj.Epoch = this.Epoch;
			dalAns1Obj.AnswerTeamID = this.AnswerTeamID;
			return dalAns1Obj.InsertAnswer1InDB ();
		}
	}
}
