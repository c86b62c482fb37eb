/*
 * Runs as a background intent service that fills in the teams of knockout matches once a stage has
 * ended. It needs a connection and a signed-in user, and it checks three fixed match IDs for a
 * status other than -1. If any of them qualifies, it asks the web service about every local match
 * whose first team is still 0. Teams returned for a match are written to the match store and
 * marked in the Teams store as moving on, and the other teams as not moving on.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V4.Widget;
using Xamarin.Facebook;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Content.PM;
using Android.Content.Res;
using Android.Media;
using Java.Text;

using BLL_Play4TheGAME;
using WebServices_Play4TheGAME;
using System.Linq;

namespace Play4TheGAME
{
	[Service]
	public class KnockOutService: IntentService
	{
		KnockOutMatchesWebService _KnockOutMatchWebServiceHelper;
		User _User;
		
		public KnockOutService () : base ()
		{
			
		}
		
		protected override void OnHandleIntent (Intent intent)
		{	
			if(!InternetConnectionCheck.InternetIsAvailable(this))
			{
				return;
			}
			
			_User = User.GetMyInstance();
			
			if(_User.ID != null)
			{
				_KnockOutMatchWebServiceHelper = new KnockOutMatchesWebService(this);
				
				// Each stage flag below is set when the match with that fixed ID exists locally
				// with a MatchStatus other than -1; the three flags only decide whether the server
				// is asked at all.
				Match match = Matches.GetMyInstance().All.Where(a => a.MatchStatus != -1 && a.ID == 186878).FirstOrDefault(); 
				
				bool isLeagueStageFinished = false;
				if(match != null)
				{
					isLeagueStageFinished = true;	
				}
				
				match = Matches.GetMyInstance().All.Where(a => a.MatchStatus != -1 && a.ID == 186882).FirstOrDefault(); 
				
				bool isQuarterFinalsFinished = false;
				if(match != null)
				{
					isQuarterFinalsFinished = true;	
				}
				
				match = Matches.GetMyInstance().All.Where(a => a.MatchStatus != -1 && a.ID == 186884).FirstOrDefault(); 
				
				bool isSemiFinalsFinished = false;
				if(match != null)
				{
					isSemiFinalsFinished = true;	
				}
				
				var matchesList = new List<MatchDataContract>();
				
				if(isSemiFinalsFinished || isQuarterFinalsFinished || isLeagueStageFinished)
				{
					// Matches with a TeamID1 of 0 still lack their teams, and their IDs are sent
					// as a comma-separated list: IDs 12 and 15 give "12,15". When no such match
					// remains the string is empty and no request is made.
					string matchIds = string.Join(",",Matches.GetMyInstance().All.Where(a => a.TeamID1 == 0).Select(a => a.ID).ToList());
					if(!String.IsNullOrEmpty(matchIds))
					{
						matchesList = _KnockOutMatchWebServiceHelper.GetMatches(matchIds);
					}
				}
				
				var teamWon = new List<int>();
				List<int> teamLoss = new List<int>();
				
				// A null or empty reply leaves both stores untouched.
				if(matchesList != null && matchesList.Count > 0)
				{
					foreach(Match matchObj in Matches.GetMyInstance().All)
					{
						MatchDataContract matchContract = matchesList.Where(a => a.MatchID == matchObj.ID).FirstOrDefault();
						if(matchContract != null)
						{
							// The server may return a match whose teams, or one of them, are still
							// undecided; those are skipped and stay at 0, to be asked for again.
							if(matchContract.Team1 != null && matchContract.Team2 != null)
							{
								// The casts are safe here because both values were checked for
								// null just above; UpdateMatchTeams then writes the pair to the
								// match store so later runs see it.
								matchObj.TeamID1 = (int)matchContract.Team1;
								matchObj.TeamID2 = (int)matchContract.Team2;
								
								Matches.GetMyInstance().UpdateMatchTeams(matchObj.ID,matchObj.TeamID1,matchObj.TeamID2);
								
								teamWon.Add(matchObj.TeamID1);
								teamWon.Add(matchObj.TeamID2);
							}
							
						}	
					}
					
					// Any team not placed in a newly filled match is marked as not moving on; when
					// no match was filled, no team is marked.
					foreach(Team team in Teams.GetMyInstance().All)
					{
						if (teamWon.Count > 0 && !teamWon.Contains(team.ID)) 
						{
								teamLoss.Add (team.ID);
						}
					}
					// Both calls run even when no match was filled, and the two lists are then
					// empty.
					Teams.GetMyInstance().MovedToNextRound(teamWon);
					Teams.GetMyInstance().NotMovedToNextRound(teamLoss);
				}
			}
		}
	}
}
