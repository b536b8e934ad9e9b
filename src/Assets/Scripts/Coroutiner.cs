/// <summary>Runs coroutines for the objects that are not MonoBehaviours (data, contexts, battle states); lives on the singleton object, across scenes.</summary>
public class Coroutiner : Singleton.MonoBehaviour<Coroutiner>
{
	/// <summary>The adventure just sent ends in the given seconds: the player is told then by a local push (unless pushes are muted).</summary>
	public void SetAdventureFinishiedAlarm(double seconds)
	{
		Singleton.Normal<LocalPushManager>.Instance.SetAdventureFinish(seconds);
	}
}
