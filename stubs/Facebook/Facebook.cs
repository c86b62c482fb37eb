// Stand-in for the Xamarin.Facebook sign-in and share service. It signs in the Facebook account set on
// the device and returns through the activity's OnActivityResult, as the service's login screen does;
// shares and status updates are recorded on the device.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Xamarin.Facebook.Model;
using Xamarin.Facebook.Widget;

namespace Xamarin.Facebook
{
    /// <summary>
    /// Imitates the Facebook sign-in and share flow without any network. A LoginButton click makes
    /// a new active Session and posts a result to the activity. The activity's UiLifecycleHelper
    /// passes that result to the session, which opens with the device's account or fails. Requests
    /// and share dialogs post their callbacks to the UI thread through Host.Post. Status updates
    /// are added to Host.Posts and shares to Host.Shares.
    /// </summary>
    public class SessionState : Java.Lang.Object
    {
        /// <summary>
        /// Only three states exist here; the SDK's SessionState also has Created, Closed and
        /// others.
        /// </summary>
        public static readonly SessionState Opening = new SessionState(false);
        public static readonly SessionState Opened = new SessionState(true);
        public static readonly SessionState ClosedLoginFailed = new SessionState(false);

        SessionState(bool opened) { IsOpened = opened; }
        public bool IsOpened { get; }
    }

    public class Session : Java.Lang.Object
    {
        internal const int DefaultAuthorizeActivityCode = 64206;
        internal LoginButton LoginButton;
        internal IGraphUser User;

        internal Session(IEnumerable<string> permissions) { Permissions = new List<string>(permissions); }

        public static Session ActiveSession { get; internal set; }
        public IList<string> Permissions { get; }
        public SessionState State { get; private set; } = SessionState.Opening;
        public bool IsOpened => State.IsOpened;

        /// <summary>The login's result: the device's account opens the session, else the login fails.</summary>
        internal void OnActivityResult(int resultCode, IStatusCallback callback)
        {
            var ok = resultCode == (int)Result.Ok && Host.AccountId != null;
            State = ok ? SessionState.Opened : SessionState.ClosedLoginFailed;
            if (ok) User = new GraphUser(Host.AccountId, Host.AccountName);
            callback?.Call(this, State, ok ? null : new FacebookException("Log in attempt failed."));
            if (ok && LoginButton?.UserInfoChangedCallback != null)
                Request.ExecuteMeRequestAsync(this, new UserInfoFetched(LoginButton.UserInfoChangedCallback));
        }

        public interface IStatusCallback
        {
            void Call(Session session, SessionState state, Java.Lang.Exception exception);
        }

        class UserInfoFetched : Java.Lang.Object, Request.IGraphUserCallback
        {
            readonly LoginButton.IUserInfoChangedCallback callback;
            public UserInfoFetched(LoginButton.IUserInfoChangedCallback callback) { this.callback = callback; }
            public void OnCompleted(IGraphUser user, Response response) { callback.OnUserInfoFetched(user); }
        }
    }

    public class FacebookException : Java.Lang.Exception
    {
        public FacebookException(string message) : base(message) { }
    }

    public class FacebookRequestError : Java.Lang.Object
    {
        internal FacebookRequestError(string message) { ErrorMessage = message; }
        public string ErrorMessage { get; }
    }

    public class Response : Java.Lang.Object
    {
        internal Response(IGraphObject graphObject, FacebookRequestError error) { GraphObject = graphObject; Error = error; }
        public IGraphObject GraphObject { get; }
        public FacebookRequestError Error { get; }
    }

    public class RequestAsyncTask : Java.Lang.Object { }

    /// <summary>Requests answer asynchronously: their callbacks are posted to the UI thread.</summary>
    public class Request : Java.Lang.Object
    {
        static int posts;
        readonly Action run;
        Request(Action run) { this.run = run; }

        public static RequestAsyncTask ExecuteMeRequestAsync(Session session, IGraphUserCallback callback)
        {
            return new Request(() => callback.OnCompleted(session.User,
                new Response(session.User, session.User == null ? new FacebookRequestError("An active access token must be used") : null))).ExecuteAsync();
        }

        /// <summary>Posts with publish permission and answers with the new post's id.</summary>
        public static Request NewStatusUpdateRequest(Session session, string message, ICallback callback)
        {
            return new Request(() =>
            {
                // Only the publish_actions permission is checked; the SDK sends the update to the
                // Graph API and reports its errors.
                if (session == null || !session.Permissions.Contains("publish_actions"))
                {
                    callback.OnCompleted(new Response(null, new FacebookRequestError("(#200) The user hasn't authorized the application to perform this action")));
                    return;
                }
                lock (Host.Posts) Host.Posts.Add(message);
                var id = session.User.Id + "_" + System.Threading.Interlocked.Increment(ref posts);
                callback.OnCompleted(new Response(new GraphObject(new Dictionary<string, string> { { "id", id } }), null));
            });
        }

        public RequestAsyncTask ExecuteAsync()
        {
            Host.Post(run);
            return new RequestAsyncTask();
        }

        public interface IGraphUserCallback
        {
            void OnCompleted(IGraphUser user, Response response);
        }

        public interface ICallback
        {
            void OnCompleted(Response response);
        }
    }

    /// <summary>Hands the activity's lifecycle and results to the session and to pending dialog calls.</summary>
    public class UiLifecycleHelper : Java.Lang.Object
    {
        readonly Session.IStatusCallback callback;
        readonly List<FacebookDialog.PendingCall> pendingCalls = new List<FacebookDialog.PendingCall>();

        public UiLifecycleHelper(Activity activity, Session.IStatusCallback callback) { this.callback = callback; }

        /// <summary>
        /// These lifecycle hooks have empty bodies, unlike the SDK helper, which opens, saves and
        /// closes the active session through them.
        /// </summary>
        public void OnCreate(Bundle savedInstanceState) { }
        public void OnResume() { }
        public void OnPause() { }
        public void OnDestroy() { }
        public void OnSaveInstanceState(Bundle outState) { }

        public void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data, null);
        }

        public void OnActivityResult(int requestCode, int resultCode, Intent data, FacebookDialog.ICallback facebookDialogCallback)
        {
            if (requestCode == Session.DefaultAuthorizeActivityCode)
            {
                Session.ActiveSession?.OnActivityResult(resultCode, callback);
                return;
            }
            var call = pendingCalls.Find(c => c.RequestCode == requestCode);
            if (call == null) return;
            pendingCalls.Remove(call);
            if (resultCode == (int)Result.Ok) facebookDialogCallback?.OnComplete(call, new Bundle());
            else facebookDialogCallback?.OnError(call, new FacebookException("Share cancelled"), new Bundle());
        }

        public void TrackPendingDialogCall(FacebookDialog.PendingCall pendingCall) { pendingCalls.Add(pendingCall); }
    }

    class GraphObject : Java.Lang.Object, IGraphObject
    {
        readonly Dictionary<string, string> properties;
        internal GraphObject(Dictionary<string, string> properties) { this.properties = properties; }

        public Java.Lang.Object GetProperty(string propertyName)
        {
            return properties.TryGetValue(propertyName, out var value) ? new Value(value) : null;
        }

        class Value : Java.Lang.Object
        {
            readonly string value;
            public Value(string value) { this.value = value; }
            public override string ToString() { return value; }
        }
    }

    class GraphUser : GraphObject, IGraphUser
    {
        internal GraphUser(string id, string name) : base(new Dictionary<string, string> { { "id", id }, { "name", name } })
        {
            Id = id;
            Name = name;
        }

        public string Id { get; set; }
        public string Name { get; set; }
    }
}

namespace Xamarin.Facebook.Model
{
    public interface IGraphObject
    {
        Java.Lang.Object GetProperty(string propertyName);
    }

    public interface IGraphUser : IGraphObject
    {
        string Id { get; set; }
        string Name { get; set; }
    }
}

namespace Xamarin.Facebook.Widget
{
    /// <summary>A click opens a session with the read permissions given and signs in the device's account.</summary>
    [Register("com/facebook/widget/LoginButton")]
    public class LoginButton : Android.Widget.Button
    {
        string[] readPermissions = new string[0];
        public LoginButton(Context context) : base(context) { }

        public IUserInfoChangedCallback UserInfoChangedCallback { get; set; }

        public void SetReadPermissions(params string[] permissions) { readPermissions = permissions; }

        public override bool PerformClick()
        {
            var activity = (Activity)Context;
            Session.ActiveSession = new Session(readPermissions) { LoginButton = this };
            // No login screen is shown: the result is Ok when the device has an account set and
            // Canceled otherwise.
            var result = Host.AccountId != null ? Result.Ok : Result.Canceled;
            Host.Post(() => activity.DispatchActivityResult(Session.DefaultAuthorizeActivityCode, result, new Intent()));
            return true;
        }

        public interface IUserInfoChangedCallback
        {
            void OnUserInfoFetched(IGraphUser user);
        }
    }

    public class FacebookDialog : Java.Lang.Object
    {
        static int calls = 64300;
        readonly Activity activity;
        readonly string description, link;

        FacebookDialog(Activity activity, string description, string link)
        {
            this.activity = activity;
            this.description = description;
            this.link = link;
        }

        /// <summary>Records the share; its result comes back through the activity's OnActivityResult.</summary>
        public PendingCall Present()
        {
            var call = new PendingCall(System.Threading.Interlocked.Increment(ref calls));
            lock (Host.Shares) Host.Shares.Add(description + " " + link);
            // The share is reported as Ok with no share screen shown.
            Host.Post(() => activity.DispatchActivityResult(call.RequestCode, Result.Ok, new Intent()));
            return call;
        }

        public class PendingCall : Java.Lang.Object
        {
            internal PendingCall(int requestCode) { RequestCode = requestCode; }
            public int RequestCode { get; }
        }

        public interface ICallback
        {
            void OnComplete(PendingCall pendingCall, Bundle data);
            void OnError(PendingCall pendingCall, Java.Lang.Exception error, Bundle data);
        }

        public class ShareDialogBuilder : Java.Lang.Object
        {
            readonly Activity activity;
            string description, link;
            public ShareDialogBuilder(Activity activity) { this.activity = activity; }

            public ShareDialogBuilder SetDescription(string description) { this.description = description; return this; }
            public ShareDialogBuilder SetLink(string link) { this.link = link; return this; }
            public FacebookDialog Build() { return new FacebookDialog(activity, description, link); }
        }
    }
}

namespace Xamarin.Facebook.AppEvents
{
    /// <summary>
    /// Empty class: nothing is logged.
    /// </summary>
    public class AppEventsLogger : Java.Lang.Object { }
}
