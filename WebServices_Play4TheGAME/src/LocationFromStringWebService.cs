/*
 * Geocodes a free-text address through the Google geocoding JSON API and returns the first match
 * as an Android Location that carries only latitude and longitude. Any failure along the way
 * yields null.
 */
using System;
using System.Net;
using System.IO;
using Android.Content;
using Java.Net;
using Org.Json;
using Android.Locations;

namespace WebServices_Play4TheGAME
{
    public class LocationFromStringWebService
    {
        Context _Context;

        public LocationFromStringWebService(Context context)
        {
            _Context = context;
        }

        public Location GetLocationFromString(string address)
        {
            Location location;
            string result = "";
            try
            {
                // The address is URL-encoded as UTF-8 so that spaces and punctuation survive in
                // the query string.
                var req = WebRequest.Create("http://maps.google.com/maps/api/geocode/json?" + "address=" + URLEncoder.Encode(address, "UTF-8") + "&ka&sensor=false") as HttpWebRequest;
                req.Method = "GET";

                using (var res = req.GetResponse() as HttpWebResponse)
                {
                    if (res.ContentLength != 0)
                    {
                        StreamReader read = new StreamReader(res.GetResponseStream());
                        result = read.ReadToEnd();

                    }
                }

                JSONObject jsonObject = new JSONObject(result);

                // Only the first entry of results is used. When results is empty, GetJSONObject(0)
                // throws, and the catch below turns that into a null return. A missing geometry or
                // location key takes the same path.
                double lat = ((JSONArray)jsonObject.Get("results")).GetJSONObject(0)
                            .GetJSONObject("geometry").GetJSONObject("location")
                            .GetDouble("lat");
                double lng = ((JSONArray)jsonObject.Get("results")).GetJSONObject(0)
                            .GetJSONObject("geometry").GetJSONObject("location")
                            .GetDouble("lng");

                location = new Location("");
                location.Latitude = lat;
                location.Longitude = lng;

            }
            catch (Exception ex)
            {

                Console.WriteLine("Exception Location:" + ex.Message);
                return null;
            }
            if (result.Equals("") || location == null)
                return null;

            return location;
        }
    }
}
