// A pair of ints (a league's promotion and demotion ranks).
public struct iVector2
{
	public int x;
	public int y;

	public iVector2(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// Returns a new (0, 0) on every read.
	/// </summary>
	public static iVector2 zero
	{
		get { return new iVector2(0, 0); }
	}
}
