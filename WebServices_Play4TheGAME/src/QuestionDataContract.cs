/*
 * Carries a question sent to a user for a match, together with poll data, timer text and the
 * user's current score and rank. Json.NET fills it by property name from the QuestionForMe
 * response.
 */
namespace WebServices_Play4TheGAME
{
    public class QuestionDataContract
    {
        //MatchID, QuestionID, Epoch, PollResultResponse, Chances, NotificationText, Timer, UserScore, UserRank, QuestionText

        public int MatchID { get; set; }
        public int QuestionID { get; set; }
        public int Epoch { get; set; }
        public int PollResultResponse { get; set; }
        public float Chances { get; set; }
        public string NotificationText { get; set; }
        public string Timer { get; set; }
        public int UserScore { get; set; }
        public int UserRank { get; set; }
        public string QuestionText { get; set; }
    }

}
