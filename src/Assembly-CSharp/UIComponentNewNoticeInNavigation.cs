/*
 * Keeps the first instance in a static field so other code can reach the navigation's new-hero
 * notice image; any later instance stays alive but only logs a warning.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIComponentNewNoticeInNavigation : MonoBehaviour
{
	public Image img_newHeroNotice;

	public static UIComponentNewNoticeInNavigation instance;

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			string parentName = string.Empty;
			var t = this.transform;
			while (t != null)
			{
				parentName += t.name;
				t = t.parent;
			}

			Debug.LogWarning("There should only be one of these");
		}
	}
}
