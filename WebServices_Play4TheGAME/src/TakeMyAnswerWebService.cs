/*
 * Posts a user's answer, a ResponseDataContract serialized as JSON, to the game server and reports
 * whether the server replied with a true text.
 */
using System;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Android.Content;

namespace WebServices_Play4TheGAME
{
   public class TakeMyAnswerWebService
    {
        Context _Context;

        private string IP_ADDRESS = Common.WEB_SERVER_ADDRESS;

       public TakeMyAnswerWebService(Context context)
        {
            _Context = context;
        }

    public bool TakemyAnswer(ResponseDataContract myResponse)
    {
        string json = JsonConvert.SerializeObject(myResponse);
        string result = "";
        var req = WebRequest.Create("http://" + IP_ADDRESS + "/Play4TheGAME/TakeMyAnswer") as HttpWebRequest;
        req.Method = "POST";
        req.ContentType = "application/json; charset=utf-8";
        try
        {
            // Disposing the writer closes the request stream, and that has to happen before
            // GetResponse sends the request.
            using (var streamWriter = new StreamWriter(req.GetRequestStream()))
            {
                streamWriter.Write(json);
                streamWriter.Flush();
            }
            using (var res = req.GetResponse() as HttpWebResponse)
            {
                if (res.ContentLength != 0)
                {
                    StreamReader read = new StreamReader(res.GetResponseStream());
                    result = read.ReadToEnd();
                }
            }

        }
        catch (Exception ex)
        {

            Console.WriteLine("Exception Take My Answer  Web Service" + ex.Message);

        }
        // Only the exact bodies True or true count as success. TRUE, a padded true, an empty body
        // or any caught exception all return false. This differs from RegisterMe, which parses the
        // reply more loosely.
        if (result.Equals("True") || result.Equals("true"))
        {
            return true;
        }

        return false;
    }
 }
}
