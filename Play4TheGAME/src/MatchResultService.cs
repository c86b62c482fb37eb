/*
 * Background intent service that fetches results for matches that have already started but follow
 * the last match with a known status. It records each winner and then starts KnockOutService. The
 * cut-off is the highest match ID whose MatchStatus is not -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using BLL_Play4TheGAME;
using WebServices_Play4TheGAME;

namespace Play4TheGAME
{
    [Service]
    public class MatchResultService : IntentService
    {
        private MatchResultsWebService _MatchResultsWebServiceHelper;
        private User _User;

        public MatchResultService() { }

        protected override void OnHandleIntent(Intent intent)
        {
           if (!InternetConnectionCheck.InternetIsAvailable(this))
           {
               return;
           }
           _MatchResultsWebServiceHelper = new MatchResultsWebService(this);

            _User = User.GetMyInstance();
            if (_User.ID != null)
            {
                // Start is compared against UTC time.
                DateTime currentTime = DateTime.UtcNow;
                // Example: with IDs 1–5, statuses set for 1–3 and -1 for 4 and 5, this gives 3. If
                // the list is empty or every status is -1, Max over int? returns null and nothing
                // is fetched.
                int? lastMatchResultId = Matches.GetMyInstance().All.Where(a => a.MatchStatus != -1 || a.MatchStatus == null).Max(a => (int?)a.ID);

                if (lastMatchResultId != null)
                {
                    // Picks only matches after the cut-off whose start time has passed; for
                    // example, 4 and 5 if both have begun.
                    List<int> nextMatchIdsToGetResult = Matches.GetMyInstance().All
                         .Where(a => a.ID > lastMatchResultId && lastMatchResultId != null && a.Start < currentTime)
                         .Select(b => b.ID).ToList();

                    if (nextMatchIdsToGetResult.Count > 0 && nextMatchIdsToGetResult != null)
                    {
                        foreach (int matchId in nextMatchIdsToGetResult)
                        {
                            MatchResultDataContract dataContract = _MatchResultsWebServiceHelper.GetMatchResult(matchId);
                            // A match with no returned result keeps its status and is queried
                            // again on the next run.
                            if (dataContract != null)
                            {
                                Matches.GetMyInstance().UpdateMatchStatus(matchId, dataContract.WinningTeam);
                            }
                        }

                        // Started whenever at least one match was queried, even if no result came
                        // back.
                        Intent knockOutService = new Intent(this, typeof(KnockOutService));
                        StartService(knockOutService);
                    }
                }
            }
        }
    }
}
