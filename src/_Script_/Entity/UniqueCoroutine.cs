using System.Collections;
using UnityEngine;

/// <summary>
/// One coroutine at a time: Reapply stops the run it handed out before (on the behaviour that started it) and hands out the new one,
/// for the caller to start: StartCoroutine(sequence.Reapply(this, Routine())).
/// </summary>
public class UniqueCoroutine
{
	private MonoBehaviour _owner;
	private IEnumerator _routine;

	public IEnumerator Reapply(MonoBehaviour owner, IEnumerator routine)
	{
		if (_routine != null && _owner != null)
			_owner.StopCoroutine(_routine);

		_owner = owner;
		_routine = routine;
		return routine;
	}
}
