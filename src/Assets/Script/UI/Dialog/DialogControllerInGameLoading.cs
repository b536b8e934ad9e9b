/*
 * 로딩바 띄우기
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerInGameLoading : DialogController
{
	private DialogDataInGameLoading Data;
	public bool IsInitialized;

	public override void Build(DialogData data)
	{
		// IsInitialized turns true before the type check, even when the data has another type.
		IsInitialized = true;
		if (!(data is DialogDataInGameLoading))
			return;

		Data = data as DialogDataInGameLoading;
	}
}
