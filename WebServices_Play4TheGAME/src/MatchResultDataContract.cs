/*
 * Holds one match's result as returned by the MatchResult endpoint: runs, overs and outs for each
 * side. WinningTeam is nullable so that a JSON null can be carried through.
 */
using Newtonsoft.Json;

namespace WebServices_Play4TheGAME
{
    public class MatchResultDataContract
    {
        //MatchID, Team1,Team2,Team1Runs,Team1Overs,Team1Out,Team2Runs,Team2Overs,Team2Out,WinningTeam

        public int MatchID { get; set; }
        public int Team1 { get; set; }
        public int Team1Runs { get; set; }
        public float Team1Overs { get; set; }
        public int Team1Out { get; set; }
        public int Team2 { get; set; }
        public int Team2Runs { get; set; }
        public float Team2Overs { get; set; }
        public int Team2Out { get; set; }
        public int? WinningTeam { get; set; }
    }

}
