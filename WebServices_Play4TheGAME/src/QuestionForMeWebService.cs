/*
 * Asks the game server for the question currently meant for a user and deserializes it into a
 * QuestionDataContract. ResponseDataContract, declared here, is the shape of the answer that
 * TakeMyAnswerWebService posts back.
 */
using System;
using System.Net;
using System.IO;
using Newtonsoft.Json;

namespace WebServices_Play4TheGAME
{
    /// <summary>
    /// Epoch and Chances are nullable, so Json.NET writes them as null when they are left unset.
    /// </summary>
    public class ResponseDataContract
    {
        public int MatchID { get; set; }
        public string UserID { get; set; }
        public int QuestionID { get; set; }
        public int Response { get; set; }
        public int? Epoch { get; set; }
        public float? Chances { get; set; }
    }

    public class QuestionForMeWebService
    {
        Android.Content.Context _Context;

        private string IP_ADDRESS = Common.WEB_SERVER_ADDRESS;

        public QuestionForMeWebService(Android.Content.Context context)
        {
            _Context = context;
        }

        /// <summary>
        /// userId is appended raw to the path. The result is null on any exception, an empty body
        /// or a JSON null; otherwise it is the parsed question.
        /// </summary>
        public QuestionDataContract QuestionForMe(string userId)
        {
            string result = "";
            QuestionDataContract questionDataContract = new QuestionDataContract();
            try
            {
                var req = WebRequest.Create("http://" + IP_ADDRESS + "/Play4TheGAME/QuestionForMe/" + userId) as HttpWebRequest;
                req.Method = "GET";
                req.ContentType = "application/json; charset=utf-8";

                using (var res = req.GetResponse() as HttpWebResponse)
                {
                    if (res.ContentLength != 0)
                    {
                        StreamReader read = new StreamReader(res.GetResponseStream());
                        result = read.ReadToEnd();

                    }
                }

                questionDataContract = JsonConvert.DeserializeObject<QuestionDataContract>(result);
            }
            catch (Exception ex)
            {

                Console.WriteLine("Exception Question For Me Web Service:" + ex.Message);
                return null;
            }
            if (result.Equals("") || questionDataContract == null)
                return null;

            return questionDataContract;

        }
    }
}
