/*
 * Registers a user with the game server by POSTing the name and coordinates as JSON and reading
 * back a boolean reply. Every caught failure ends in false.
 */
using System;
using System.Net;
using System.IO;
using Newtonsoft.Json;

namespace WebServices_Play4TheGAME
{
    public class RegisterMeService
    {
        Android.Content.Context _Context;

        private string IP_ADDRESS = Common.WEB_SERVER_ADDRESS;

        public RegisterMeService(Android.Content.Context context)
        {
            _Context = context;
        }

        /// <summary>
        /// The request is created before the try block, so an exception from WebRequest.Create
        /// reaches the caller instead of becoming false. The reply is parsed by Convert.ToBoolean,
        /// which accepts true in any letter case with surrounding whitespace and throws on any
        /// other text. A reply such as ok is therefore caught and reported as false.
        /// </summary>
        public bool RegisterMe(string userId, string name, Single latitude, Single longitude)
        {
            UserDataContract user = new UserDataContract(userId, name, latitude, longitude);
            string json = JsonConvert.SerializeObject(user);

            var req = WebRequest.Create("http://" + IP_ADDRESS + "/Play4TheGAME/RegisterMe") as HttpWebRequest;
            req.Method = "POST";
            req.ContentType = "application/json; charset=utf-8";
            try
            {
                using (var streamWriter = new StreamWriter(req.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();

                    using (var res = req.GetResponse() as HttpWebResponse)
                    {
                        StreamReader read = new StreamReader(res.GetResponseStream());
                        return Convert.ToBoolean(read.ReadToEnd());
                    }
                }
            }
            catch (Exception ex)
            {

                Console.WriteLine("Exception Register Me Web Service" + ex.Message);
            }
            return false;
        }
    }

    /// <summary>
    /// Request body for RegisterMe. Json.NET writes its four properties under the names UserID,
    /// Name, Latitude and Longitude.
    /// </summary>
    public class UserDataContract
    {
        public string UserID { get; set; }
        public string Name { get; set; }
        public Single Latitude { get; set; }
        public Single Longitude { get; set; }

        public UserDataContract(string iD, string name, Single lat, Single lng)
        {
            this.UserID = iD;
            this.Name = name;
            this.Latitude = lat;
            this.Longitude = lng;
        }
    }
}
