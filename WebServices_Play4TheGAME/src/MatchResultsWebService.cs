/*
 * Fetches one match's result from the game server with a GET on the MatchResult path, with the
 * numeric id appended, and deserializes the JSON object into a MatchResultDataContract.
 */
using System;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Android.Content;

namespace WebServices_Play4TheGAME
{
    public class MatchResultsWebService
    {
        Context _Context;

        private string IP_ADDRESS = Common.WEB_SERVER_ADDRESS;

        public MatchResultsWebService(Context context)
        {
            _Context = context;
        }

        /// <summary>
        /// Returns null on any exception, an empty body or a JSON null. For example, matchId 7
        /// requests the path MatchResult/7. On a well-formed object it returns that object, with
        /// absent fields left at their defaults: 0 for the counts, or null for WinningTeam.
        /// </summary>
        public MatchResultDataContract GetMatchResult(int matchId)
        {
            MatchResultDataContract matchResult = new MatchResultDataContract();
            string result = "";
            try
            {
                var req = WebRequest.Create("http://" + IP_ADDRESS + "/Play4TheGAME/MatchResult/" + matchId) as HttpWebRequest;
                req.Method = "GET";

                using (var res = req.GetResponse() as HttpWebResponse)
                {
                    if (res.ContentLength != 0)
                    {
                        StreamReader read = new StreamReader(res.GetResponseStream());
                        result = read.ReadToEnd();

                    }
                }

                matchResult = JsonConvert.DeserializeObject<MatchResultDataContract>(result);
            }
            catch (Exception ex)
            {

                Console.WriteLine("Exception Match Result Web Service:" + ex.Message);
                return null;
            }
            if (result.Equals("") || matchResult == null)
                return null;

            return matchResult;


        }
    }
}
