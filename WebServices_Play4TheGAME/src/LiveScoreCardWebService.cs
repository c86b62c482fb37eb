/*
 * Fetches live scorecards and knockout match lists from the game server over plain HTTP GET, and
 * turns the JSON bodies into lists of the contract classes declared here. Both services follow the
 * same steps: build the URL from the shared server address, read the body, deserialize it with
 * Json.NET, and turn every caught failure into a null return. Callers must therefore null-check
 * the result, and they cannot tell a network error from an empty or malformed body.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using Newtonsoft.Json;

namespace WebServices_Play4TheGAME
{
    /// <summary>
    /// One team's innings as sent by the LiveScoreCard endpoint. Json.NET fills the properties by
    /// name, and RRR and Target stay null when the JSON gives null for them or leaves them out.
    /// </summary>
    public class ScoreCardDataContract
    {
        public int MatchID { get; set; }
        public int TeamID { get; set; }
        public int Runs { get; set; }
        public float Overs { get; set; }
        public string Innings { get; set; }
        public int Out { get; set; }
        public float RR { get; set; }
        public float? RRR { get; set; }
        public int? Target { get; set; }
        public int TossWinningTeam { get; set; }
        public bool DecidedToBat { get; set; }
    }

    public class LiveScoreCardWebService
    {
        Android.Content.Context _Context;

        private string IP_ADDRESS = Common.WEB_SERVER_ADDRESS;

        public LiveScoreCardWebService(Android.Content.Context context)
        {
            _Context = context;
        }

        /// <summary>
        /// Returns null when the request throws, the JSON fails to parse, the body is empty, or the
        /// body is the JSON literal null. Otherwise it returns the parsed list, which is empty when
        /// the body is an empty JSON array.
        /// </summary>
        public List<ScoreCardDataContract> GetLiveScorecard()
        {

            List<ScoreCardDataContract> liveScoreCards = new List<ScoreCardDataContract>();
            string result = "";
            try
            {
                var req = WebRequest.Create("http://" + IP_ADDRESS + "/Play4TheGAME/LiveScoreCard") as HttpWebRequest;
                req.Method = "GET";

                using (var res = req.GetResponse() as HttpWebResponse)
                {
                    // ContentLength is -1 when the server sends no length, so the body is still
                    // read in that case. Only an explicit zero length skips reading and leaves
                    // result empty, which later gives a null return.
                    if (res.ContentLength != 0)
                    {
                        StreamReader read = new StreamReader(res.GetResponseStream());
                        result = read.ReadToEnd();

                    }
                }

                liveScoreCards = JsonConvert.DeserializeObject<List<ScoreCardDataContract>>(result);
            }
            catch (Exception ex)
            {

                Console.WriteLine("Exception Live ScoreCard Web Service:" + ex.Message);
                return null;
            }
            if (result.Equals("") || liveScoreCards == null)
                return null;

            return liveScoreCards;

        }
    }

    public class KnockOutMatchesWebService
    {
        Android.Content.Context _Context;

        private string IP_ADDRESS = Common.WEB_SERVER_ADDRESS;

        public KnockOutMatchesWebService(Android.Content.Context context)
        {
            _Context = context;
        }

        /// <summary>
        /// matchIds is appended to the path exactly as given, so its format is whatever the Matches
        /// endpoint expects. Results and null cases are the same as in GetLiveScorecard.
        /// </summary>
        public List<MatchDataContract> GetMatches(string matchIds)
        {

            List<MatchDataContract> matches = new List<MatchDataContract>();
            string result = "";
            try
            {
                var req = WebRequest.Create("http://" + IP_ADDRESS + "/Play4TheGAME/Matches/" + matchIds) as HttpWebRequest;
                req.Method = "GET";

                using (var res = req.GetResponse() as HttpWebResponse)
                {
                    if (res.ContentLength != 0)
                    {
                        StreamReader read = new StreamReader(res.GetResponseStream());
                        result = read.ReadToEnd();

                    }
                }

                matches = JsonConvert.DeserializeObject<List<MatchDataContract>>(result);
            }
            catch (Exception ex)
            {

                Console.WriteLine("Exception Knockout:" + ex.Message);
                return null;
            }
            if (result.Equals("") || matches == null)
                return null;

            return matches;

        }
    }

    public class MatchDataContract
    {
        public int MatchID { get; set; }
        public string MatchNo { get; set; }
        public string Group { get; set; }
        public string Venue { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Timespan { get; set; }
        public int? Team1 { get; set; }
        public int? Team2 { get; set; }

    }
}
