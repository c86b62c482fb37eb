/*
 * Holds one innings' score for a match, with match ID and innings string set at construction;
 * ScoreCards keeps these in a shared list that starts empty.
 */
namespace BLL_Play4TheGAME
{
	public class ScoreCard
	{
		public int MatchID{get;set;}
		public int TossWinningTeam{get;set;}
		public bool DecidedToBat{get;set;}
		public string Innings{get;set;}
		public float Overs{get;set;}
		public int Out{get;set;}
		public int Runs{get;set;}
		public float RunRate{get;set;}
		//For second inning only:
		public float? RRR{get;set;}
		public int? Target{get;set;}
		
		public int TeamId{get;set;}
		
		public ScoreCard (int matchID, string innings)
		{
			MatchID = matchID;
			Innings = innings;
		}
	}
}
