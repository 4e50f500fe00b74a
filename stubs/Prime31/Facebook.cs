// Stand-in for Prime31's Facebook plugin for Android (Facebook, FacebookAndroid, FacebookManager, the me/friends
// results, P31Error) and its MonoBehaviourGUI base, as the game calls them. There is no Facebook account here:
// login reports loginFailedEvent and the session stays closed; the me/friends requests answer their callback
// with an error and no result, as the Graph API does without a session. Only a test's own call to
// FacebookAndroid.SetTestUser names a user for whom login opens the session; me/friends then answer that user.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	/// <summary>Prime31's base for its demo GUIs; the game only derives from it.</summary>
	public class MonoBehaviourGUI : MonoBehaviour
	{
	}

	public class P31Error
	{
		public string message;

		public P31Error(string message)
		{
			this.message = message;
		}

		public override string ToString()
		{
			return message;
		}
	}

	public class FacebookMeResult
	{
		public string id;
		public string name;
	}

	public class FacebookFriend
	{
		public string id;
		public string name;
	}

	public class FacebookFriendsResult
	{
		public List<FacebookFriend> data = new List<FacebookFriend>();
	}

	public static class FacebookManager
	{
		public static event System.Action sessionOpenedEvent;
		public static event System.Action<P31Error> loginFailedEvent;

		internal static void SessionOpened() { if (sessionOpenedEvent != null) sessionOpenedEvent(); }
		internal static void LoginFailed(P31Error error) { if (loginFailedEvent != null) loginFailedEvent(error); }
	}

	public static class FacebookAndroid
	{
		static bool sessionValid;
		internal static FacebookMeResult testUser;
		internal static string[] testFriendIds;

		/// <summary>For tests only: logins open a session for this user, with these friends; a null id (the default)
		/// makes them fail again and closes the session.</summary>
		public static void SetTestUser(string id, string name, params string[] friendIds)
		{
			testUser = id == null ? null : new FacebookMeResult { id = id, name = name };
			testFriendIds = friendIds;
			if (testUser == null) sessionValid = false;
		}

		public static void init(bool printDebug)
		{
		}

		public static bool isSessionValid()
		{
			return sessionValid;
		}

		public static void loginWithReadPermissions(string[] permissions)
		{
			if (testUser == null)
			{
				FacebookManager.LoginFailed(new P31Error("Facebook login failed: no Facebook account on this device"));
				return;
			}
			sessionValid = true;
			FacebookManager.SessionOpened();
		}

		public static void logout()
		{
			sessionValid = false;
		}
	}

	public class Facebook
	{
		const string NoSession = "An active access token must be used to query information about the current user.";

		public static readonly Facebook instance = new Facebook();

		public void getMe(System.Action<string, FacebookMeResult> completionHandler)
		{
			if (completionHandler == null) return;
			if (!FacebookAndroid.isSessionValid()) completionHandler(NoSession, null);
			else completionHandler(null, new FacebookMeResult { id = FacebookAndroid.testUser.id, name = FacebookAndroid.testUser.name });
		}

		public void getFriends(System.Action<string, FacebookFriendsResult> completionHandler)
		{
			if (completionHandler == null) return;
			if (!FacebookAndroid.isSessionValid()) { completionHandler(NoSession, null); return; }
			FacebookFriendsResult result = new FacebookFriendsResult();
			foreach (string id in FacebookAndroid.testFriendIds) result.data.Add(new FacebookFriend { id = id });
			completionHandler(null, result);
		}
	}
}
