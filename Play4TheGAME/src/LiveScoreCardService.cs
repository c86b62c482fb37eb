/*
 * Background intent service that runs only when the device is online and a user ID is set. It
 * replaces the shared ScoreCards list with the live scorecards from the web service.
 * OnHandleIntent clears the list before filling it, so a null or empty response leaves the list
 * empty. SetScoreCard copies one response entry into the card at the same index.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using BLL_Play4TheGAME;
using WebServices_Play4TheGAME;

namespace Play4TheGAME
{
    [Service]
    public class LiveScoreCardService : IntentService
    {
        private LiveScoreCardWebService _LiveScoreCardWebServiceHelper;
        private List<ScoreCardDataContract> _ListOfScoreCardDataContract;
        private User _User;

        public LiveScoreCardService() { }

        /// <summary>
        /// Runs on the IntentService worker thread, so the blocking web call stays off the UI
        /// thread. When offline, it returns and leaves ScoreCards as it was.
        /// </summary>
        protected override void OnHandleIntent(Intent intent)
        {
            if (!InternetConnectionCheck.InternetIsAvailable(this))
           {
               return;
           }

            _User = User.GetMyInstance();
            if (_User.ID != null)
            {
                _LiveScoreCardWebServiceHelper = new LiveScoreCardWebService(this);
                _ListOfScoreCardDataContract = _LiveScoreCardWebServiceHelper.GetLiveScorecard();
                // The list is cleared even when the fetch returned nothing, so cards from an
                // earlier run do not remain.
                ScoreCards.GetMyInstance().All.Clear();
                if (_ListOfScoreCardDataContract != null && _ListOfScoreCardDataContract.Count > 0)
                {
                    for (int i = 0; i < _ListOfScoreCardDataContract.Count; i++)
                    {
                        SetScoreCard(i);
                    }
                }
            }
        }

        /// <summary>
        /// Works because All was just cleared and is filled in order, so a response index equals
        /// the index in All. The response field RR maps to RunRate.
        /// </summary>
        private void SetScoreCard(int index)
        {
            ScoreCards.GetMyInstance().All.Add(new BLL_Play4TheGAME.ScoreCard(_ListOfScoreCardDataContract[index].MatchID, _ListOfScoreCardDataContract[index].Innings));
            ScoreCards.GetMyInstance().All[index].DecidedToBat = _ListOfScoreCardDataContract[index].DecidedToBat;
            ScoreCards.GetMyInstance().All[index].Overs = _ListOfScoreCardDataContract[index].Overs;
            ScoreCards.GetMyInstance().All[index].Out = _ListOfScoreCardDataContract[index].Out;
            ScoreCards.GetMyInstance().All[index].RunRate = _ListOfScoreCardDataContract[index].RR;
            ScoreCards.GetMyInstance().All[index].RRR = _ListOfScoreCardDataContract[index].RRR;
            ScoreCards.GetMyInstance().All[index].Runs = _ListOfScoreCardDataContract[index].Runs;
            ScoreCards.GetMyInstance().All[index].Target = _ListOfScoreCardDataContract[index].Target;
            ScoreCards.GetMyInstance().All[index].TossWinningTeam = _ListOfScoreCardDataContract[index].TossWinningTeam;
            ScoreCards.GetMyInstance().All[index].TeamId = _ListOfScoreCardDataContract[index].TeamID;
        }
    }
}
