// Stand-in for Xamarin's Java bindings (Java.Lang, Java.IO, Java.Net, Java.Text) and Org.Json,
// which hands on to Newtonsoft.Json.
using System;
using Newtonsoft.Json.Linq;

namespace Java.Lang
{
    /// <summary>
    /// Java exceptions map onto System.Exception, and JSONObject and JSONArray read Newtonsoft
    /// JObject and JArray values.
    /// </summary>
    public class Object : IDisposable
    {
        /// <summary>
        /// Does nothing here; Xamarin's Dispose releases the Java peer.
        /// </summary>
        public void Dispose() { }
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string path;
        public File(string path) { this.path = path; }
        public override string ToString() { return path; }
    }
}

namespace Java.Net
{
    public static class URLEncoder
    {
        /// <summary>
        /// The enc argument is ignored.
        /// </summary>
        public static string Encode(string s, string enc) { return System.Net.WebUtility.UrlEncode(s); }
    }
}

namespace Java.Text
{
    public class SimpleDateFormat : Java.Lang.Object { }
}

namespace Org.Json
{
    public class JSONObject : Java.Lang.Object
    {
        readonly JObject json;
        internal JSONObject(JObject json) { this.json = json; }
        public JSONObject(string json) : this(JObject.Parse(json)) { }

        JToken Need(string name)
        {
            var value = json[name];
            if (value == null) throw new JSONException("No value for " + name);
            return value;
        }

        internal static Java.Lang.Object Wrap(JToken token)
        {
            if (token is JObject o) return new JSONObject(o);
            if (token is JArray a) return new JSONArray(a);
            throw new JSONException("Not an object or array: " + token);
        }

        public Java.Lang.Object Get(string name) { return Wrap(Need(name)); }
        public JSONObject GetJSONObject(string name) { return (JSONObject)Get(name); }
        public double GetDouble(string name) { return Need(name).Value<double>(); }
    }

    public class JSONArray : Java.Lang.Object
    {
        readonly JArray json;
        internal JSONArray(JArray json) { this.json = json; }

        public JSONObject GetJSONObject(int index)
        {
            if (index >= json.Count) throw new JSONException("Index " + index + " out of range");
            return (JSONObject)JSONObject.Wrap(json[index]);
        }
    }

    public class JSONException : Java.Lang.Exception
    {
        public JSONException(string message) : base(message) { }
    }
}
