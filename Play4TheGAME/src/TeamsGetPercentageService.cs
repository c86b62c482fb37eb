/*
 * Fetches each team's percentage from the web service and stores the result in the shared Teams
 * instance. As an IntentService, it handles each start request in OnHandleIntent on a worker
 * thread, so the blocking web call does not hold up the UI.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System.Collections.Generic;

using BLL_Play4TheGAME;
using WebServices_Play4TheGAME;

namespace Play4TheGAME
{
    [Service]
    public class TeamsGetPercentageService : IntentService
    {
        TeamsPercentageWebService _TeamsPercentageWebServiceHelper;
        List<TeamsPercentageDataContract> _ListOfPercentagePerTeam;
        Teams _TeamsObj;
        User _User;

        // Must create a default constructor
        public TeamsGetPercentageService()
        {
        }

        protected override void OnHandleIntent(Intent intent)
        {
            //No Internet. Return without fetching the percentages
            if (!InternetConnectionCheck.InternetIsAvailable(this))
                return;

            _User = User.GetMyInstance();
            // Nothing is fetched until a user ID exists. A null or empty reply leaves the stored
            // percentages unchanged.
            if (_User.ID != null)
            {
                //Hit the web service to fetch the percentages and update the teams
                _TeamsPercentageWebServiceHelper = new TeamsPercentageWebService(this);

                _ListOfPercentagePerTeam = _TeamsPercentageWebServiceHelper.GetTeamPercentage();

                if (_ListOfPercentagePerTeam != null && _ListOfPercentagePerTeam.Count > 0)
                {
                    _TeamsObj = Teams.GetMyInstance();
                    _TeamsObj.UpdatePercentages(_ListOfPercentagePerTeam);
                }
            }
        }
    }
}
