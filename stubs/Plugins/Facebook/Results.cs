// Stand-in for the Facebook SDK (Facebook.Unity): AccessToken and the result interfaces that src reads.
namespace Facebook.Unity
{
	public interface ILoginResult
	{
		string Error { get; }

		AccessToken AccessToken { get; }
	}

	public interface IAppInviteResult
	{
		string Error { get; }
	}

	public class AccessToken
	{
		/// <summary>Always null: no one is logged in.</summary>
		public static AccessToken CurrentAccessToken
		{
			get { return null; }
		}

		public string UserId { get; private set; }
	}
}
