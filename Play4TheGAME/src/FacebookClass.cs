/*
 * Publishes a status update to the signed-in user's Facebook timeline and reports the outcome in
 * an alert dialog. A post starts at OnClickPostStatusUpdate, which records the pending action and,
 * if the active session already holds publish_actions, runs HandlePendingAction at once.
 * HandlePendingAction clears the pending action and dispatches to PostStatusUpdate, which sends
 * the request asynchronously on the UI thread. Without the permission the action stays pending, so
 * a later HandlePendingAction call with the message can carry it out.
 */
using System; 
using System.Security.Cryptography;

using Android.App; 
using Android.Content; 
using Android.Content.Res; 
using Android.OS; 
using Android.Runtime;
using Android.Views; 
using Android.Util;
using Android.Widget;
using System.Linq;
using Android.Graphics;

using Xamarin.Facebook;
using Xamarin.Facebook.Widget;
using Xamarin.Facebook.Model;



namespace Play4TheGAME
{
	public class FacebookClass
	{
		enum PendingAction { NONE, POST_PHOTO, POST_STATUS_UPDATE }
		
		/// <summary>
		/// Wraps a C# delegate as the Java callback object the Facebook request expects; deriving
		/// from Java.Lang.Object lets it be handed to the Java side.
		/// </summary>
		private class RequestCallback : Java.Lang.Object, Request.ICallback
		{
		    Action<Response> action;
		
		    public RequestCallback(Action<Response> action)
		    {
		        this.action = action;
		    }
		
		    public void OnCompleted(Response response)
		    {
		        action(response);
		    }
		}

		/// <summary>
		/// Action waiting for publish permission; NONE when nothing is queued.
		/// </summary>
		PendingAction _PendingAction;
		Activity _Context;

		static readonly string[] PERMISSIONS = new string[] { "publish_actions,user_about_me,read_stream,publish_stream,user_location" };
		
		public FacebookClass(Activity c)
		{
			_Context = c;
		}
	
		public void HandlePendingAction(string message)
		{
		    // The action is read and cleared before dispatching, so a call with nothing pending,
		    // or with POST_PHOTO pending, does nothing.
		    PendingAction previouslyPendingAction = _PendingAction;
		    // These actions may re-set pendingAction if they are still pending, but we assume they
		    // will succeed.
		    _PendingAction = PendingAction.NONE;
		
		    switch (previouslyPendingAction)
		    {
		        case PendingAction.POST_STATUS_UPDATE:
		        	PostStatusUpdate(message);
		            break;
		    }
		}
		
		void ShowPublishResult(string message, Xamarin.Facebook.Model.IGraphObject result, FacebookRequestError error)
		{
			string title = null;
			string alertMessage = null;
			
			if (error == null) 
			{
			    title = "Successful";
			    // On success the message and the new post's id are joined with no separator:
			    // message "Hi" and id "123" give "SuccessfulHi123".
			    string id = result.GetProperty("id").ToString();
			    alertMessage = "Successful" + message + id;
			} 
			else 
			{
			    title = "Error";
			    alertMessage = error.ErrorMessage;
			}
			
			new AlertDialog.Builder(_Context).SetTitle(title)
									      .SetMessage(alertMessage)
									      .SetPositiveButton("Okay", (sender, e) => {} )
									      .Show();
		}
		
		public void OnClickPostStatusUpdate(string message)
		{
			PerformPublish (message, PendingAction.POST_STATUS_UPDATE);	
		}
		
		private void PostStatusUpdate(string message)
		{
    		if (HasPublishPermission()) 
			{
    			// The callback runs when the request completes and shows the result for this same
    			// message.
    			Request request = Request.NewStatusUpdateRequest(Session.ActiveSession, message, new RequestCallback(response =>
  			    {
        			ShowPublishResult(message, response.GraphObject, response.Error);
    			}));
    			_Context.RunOnUiThread (
				    () =>
				    {
				        request.ExecuteAsync();
				    }
				);
    			
    		} 
			else 
			{
        		// No permission yet, so the post is queued for a later HandlePendingAction call.
        		_PendingAction = PendingAction.POST_STATUS_UPDATE;
    		}
		}
		
		void ShowAlert(string title, string message)
		{
			new AlertDialog.Builder(_Context).SetTitle(title)
									      .SetMessage(message)
									      .SetPositiveButton("Okay", (sender, e) => {} )
									      .Show();
		}
		
		bool HasPublishPermission()
		{
		    Session session = Session.ActiveSession;
		    // Returns false when there is no active session, so callers need not check for one.
		    return session != null && session.Permissions.Contains("publish_actions");
		}
		
		void PerformPublish(string message, PendingAction action)
		{
		    Session session = Session.ActiveSession;
		    // With no active session nothing is queued and nothing is sent.
		    if (session != null)
			{
		        _PendingAction = action;
		        if (HasPublishPermission()) 
				{
		            // We can do the action right away.
		            HandlePendingAction(message);
             	}
			}
		}
	}
}
