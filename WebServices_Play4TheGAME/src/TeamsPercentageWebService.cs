/*
 * Provides two GET clients for the game server. One reads a user's score, rank and favourite team;
 * the other reads the percentage attached to each team. Both build the URL from the shared server
 * address, read the body unless its length is zero, deserialize it with Json.NET, and return null
 * on any exception, an empty body or a JSON null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using Newtonsoft.Json;

namespace WebServices_Play4TheGAME
{
    /// <summary>
    /// One entry of the TeamsPercentages list, matched to a team by TeamID.
    /// </summary>
    public class TeamsPercentageDataContract
    {
        public int TeamID { get; set; }
        public double Percentage { get; set; }
    }

    /// <summary>
    /// A user's standing from the UserScore endpoint. FavoriteTeam is nullable, so a JSON null or a
    /// missing team maps to null rather than 0.
    /// </summary>
    public class UserScoreDataContract
    {
        public string UserID { get; set; }
        public int Rank { get; set; }
        public int Score { get; set; }
        public int? FavoriteTeam { get; set; }
    }

    public class UserScoreCardWebService
    {
        Android.Content.Context _Context;

        private string IP_ADDRESS = Common.WEB_SERVER_ADDRESS;

        public UserScoreCardWebService(Android.Content.Context context)
        {
            _Context = context;
        }

        /// <summary>
        /// userId is appended as a raw path segment. For example, a body of
        /// {"UserID":"u1","Rank":3,"Score":40} returns Rank 3, Score 40 and FavoriteTeam null.
        /// </summary>
        public UserScoreDataContract GetUserScore(string userId)
        {
            UserScoreDataContract userScore = new UserScoreDataContract();
            string result = "";
            try
            {
                var req = WebRequest.Create("http://" + IP_ADDRESS + "/Play4TheGAME/UserScore/" + userId) as HttpWebRequest;
                req.Method = "GET";

                using (var res = req.GetResponse() as HttpWebResponse)
                {
                    if (res.ContentLength != 0)
                    {
                        StreamReader read = new StreamReader(res.GetResponseStream());
                        result = read.ReadToEnd();

                    }
                }

                userScore = JsonConvert.DeserializeObject<UserScoreDataContract>(result);
            }
            catch (Exception ex)
            {

                Console.WriteLine("Exception User Score Card Web Service" + ex.Message);
                return null;
            }
            if (result.Equals("") || userScore == null)
                return null;

            return userScore;
        }

    }

    public class TeamsPercentageWebService
    {
        Android.Content.Context _Context;

        private string IP_ADDRESS = Common.WEB_SERVER_ADDRESS;

        public TeamsPercentageWebService(Android.Content.Context context)
        {
            _Context = context;
        }

        /// <summary>
        /// Returns the parsed list, an empty list when the body is an empty JSON array, or null
        /// when the call fails or the body is empty. Callers therefore have to tell an empty list
        /// apart from null.
        /// </summary>
        public List<TeamsPercentageDataContract> GetTeamPercentage()
        {

            string result = "";
            List<TeamsPercentageDataContract> teamsPercentList = new List<TeamsPercentageDataContract>();

            try
            {
                var req = WebRequest.Create("http://" + IP_ADDRESS + "/Play4TheGAME/TeamsPercentages") as HttpWebRequest;
                req.Method = "GET";

                using (var res = req.GetResponse() as HttpWebResponse)
                {
                    if (res.ContentLength != 0)
                    {
                        StreamReader read = new StreamReader(res.GetResponseStream());
                        result = read.ReadToEnd();

                    }
                }

                teamsPercentList = JsonConvert.DeserializeObject<List<TeamsPercentageDataContract>>(result);
            }
            catch (Exception ex)
            {

                Console.WriteLine("Exception Teams Percentage Web Service" + ex.Message);
                return null;
            }
            if (result.Equals("") || teamsPercentList == null)
                return null;

            return teamsPercentList;
        }
    }
}
