// Stand-in for the Naver Cafe SDK (GLink, global namespace): opening the cafe home is recorded; nothing is shown.
public class GLink
{
	static readonly GLink _instance = new GLink();

	/// <summary>How many times executeHome was called.</summary>
	public static int ExecuteHomeCount { get; set; }

	GLink()
	{
	}

	public static GLink sharedInstance()
	{
		return _instance;
	}

	public void executeHome()
	{
		ExecuteHomeCount++;
	}
}
