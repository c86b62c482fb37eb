using System.Collections.Generic;

namespace BLL_Play4TheGAME
{
	/// <summary>
	/// Process-wide scorecard list. It starts empty, nothing here loads it from the database, and
	/// callers fill All themselves.
	/// </summary>
	public class ScoreCards
	{
		private static ScoreCards _scoreCards;
		private static object syncLock=new object();
		
		public List<ScoreCard> All{get;set;}
		
		private ScoreCards ()
		{
			All = new List<ScoreCard>();
		}
		
		public static ScoreCards GetMyInstance()
		{
			if (_scoreCards == null) 
			{
				lock (syncLock) 
				{
					//We have to use _scoreCards==null twice as if a thread has passed through the first 
					//if test but has waited for the lock to be released after which time another 
					//thread passed which resulted in _scoreCards not being null. So, when we enter 
					//this lock we need to recheck if _scoreCards == null
					if (_scoreCards == null) 
					{
						_scoreCards = new ScoreCards ();
					}
				}
			}
			return _scoreCards;
		}
	}
}
