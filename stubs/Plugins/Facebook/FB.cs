// Stand-in for the Facebook SDK (Facebook.Unity): FB, FB.Mobile and the delegates they take. Init succeeds and calls
// back at once; login is refused (the callback gets a result with an Error and no token, IsLoggedIn stays false);
// an app invite is recorded and answered with an Error, since no one is signed in to send it.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result);

	public static class FB
	{
		/// <summary>The error text that refused logins and invites carry.</summary>
		public const string NotAvailableError = "Facebook is not available in this build";

		/// <summary>The permission lists of the login attempts, in order.</summary>
		public static readonly List<string[]> LoginRequests = new List<string[]>();

		public static bool IsInitialized { get; private set; }

		/// <summary>Always false: login is refused.</summary>
		public static bool IsLoggedIn
		{
			get { return false; }
		}

		/// <summary>Initialises at once and calls onInitComplete (the SDK's init needs no sign-in).</summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void LogOut()
		{
		}

		/// <summary>Refused: the callback gets a result whose Error is set and whose AccessToken is null.</summary>
		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LoginRequests.Add(permissions == null ? new string[0] : new List<string>(permissions).ToArray());
			if (callback != null)
			{
				callback(new LoginResult(NotAvailableError));
			}
		}

		public static class Mobile
		{
			/// <summary>One AppInvite call as it was asked.</summary>
			public sealed class AppInviteRequest
			{
				public Uri AppLinkUrl;
				public Uri PreviewImageUrl;
			}

			public static readonly List<AppInviteRequest> AppInvites = new List<AppInviteRequest>();

			/// <summary>Recorded; the callback gets a result whose Error is set (no one is signed in to send it).</summary>
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
			{
				AppInvites.Add(new AppInviteRequest { AppLinkUrl = appLinkUrl, PreviewImageUrl = previewImageUrl });
				if (callback != null)
				{
					callback(new AppInviteResult(NotAvailableError));
				}
			}
		}

		sealed class LoginResult : ILoginResult
		{
			public LoginResult(string error)
			{
				Error = error;
			}

			public string Error { get; private set; }

			public AccessToken AccessToken
			{
				get { return null; }
			}
		}

		sealed class AppInviteResult : IAppInviteResult
		{
			public AppInviteResult(string error)
			{
				Error = error;
			}

			public string Error { get; private set; }
		}
	}
}
