using DAL_Play4TheGAME;

namespace BLL_Play4TheGAME
{
	public class Answer2: Answer
	{
		/// <summary>
		/// dalAns2Obj is assigned only inside GetMyInstance, so UpdateAnswer2InDB needs that call
		/// first.
		/// </summary>
		private static DAL_Play4TheGAME.Answer2 dalAns2Obj;
		private static Answer2 _answer2;
		private static object syncLock=new object();
		
		public float Chances;
		
		private Answer2 ():base(2){}
		
		public static Answer2 GetMyInstance()
		{
			if (_answer2 == null) 
			{
				lock (syncLock) 
				{
					//We have to use _answer2==null twice as if a thread has passed through the first 
					//if test but has waited for the lock to be released after which time another 
					//thread passed which resulted in _answer2 not being null. So, when we enter 
					//this lock we need to recheck if _answer2 == null
					if (_answer2 == null) 
					{
						// Published only once loaded, as in Answer1.
						Answer2 answer2 = new Answer2 ();
						dalAns2Obj = DAL_Play4TheGAME.Answer2.GetMyInstance ();
						// The load is a static call, so its result comes from the class, not from
						// the dalAns2Obj instance checked here.
						if (dalAns2Obj!=null && DAL_Play4TheGAME.Answer2.UpdateAnswer2FromDB ()) 
						{
							answer2.MatchID = dalAns2Obj.MatchID;
							answer2.AnswerTeamID = dalAns2Obj.AnswerTeamID;
							answer2.Epoch = dalAns2Obj.Epoch;
							answer2.Chances = dalAns2Obj.Chances;
						}
						_answer2 = answer2;
					}
				}
			}
			return _answer2;
		}
		
		/// <summary>
		/// Copies all four fields into the data-layer object before saving, so unset fields
		/// overwrite stored values with defaults.
		/// </summary>
		public bool UpdateAnswer2InDB()
		{
			dalAns2Obj.MatchID = this.MatchID;
			dalAns2Obj.Epoch = this.Epoch;
			dalAns2Obj.Chances = this.Chances;
			dalAns2Obj.AnswerTeamID = this.AnswerTeamID;
			return dalAns2Obj.UpdateAnswer2InDB ();
		}
	}
}
