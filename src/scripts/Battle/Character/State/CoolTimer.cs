/// <summary>
/// A skill's cool time: CoolTime seconds (scaled by ScaleTimer) from RestartCooltime until IsCooltimeEnd, on the clock of the subclass.
/// </summary>
public abstract class CoolTimer
{
	private float _coolTime;
	private float _scale = 1f;
	private float _startTime;
	private bool _isFinished;

	/// <summary>A timer of coolTime seconds, running from now when isCooling, else finished.</summary>
	public static CoolTimer CreateCoolTimer<T>(float coolTime, bool isCooling)
		where T : CoolTimer, new()
	{
		T timer = new T();
		timer._coolTime = coolTime;
		if (isCooling)
		{
			timer.RestartCooltime();
		}
		else
		{
			timer.SetCoolFinished();
		}
		return timer;
	}

	/// <summary>The clock the timer runs on, in seconds.</summary>
	protected abstract float Now { get; }

	private float Duration
	{
		get { return _coolTime * _scale; }
	}

	public bool IsCooltimeEnd
	{
		get { return _isFinished || Now - _startTime >= Duration; }
	}

	public void RestartCooltime()
	{
		_isFinished = false;
		_startTime = Now;
	}

	public void SetCoolFinished()
	{
		_isFinished = true;
	}

	/// <summary>The cool time becomes scale times its own length; the part already run keeps its share.</summary>
	public void ScaleTimer(float scale)
	{
		float duration = Duration;
		float progress = duration > 0f ? (Now - _startTime) / duration : 1f;

		_scale = scale;
		if (_isFinished)
		{
			return;
		}

		if (progress >= 1f)
		{
			_isFinished = true;
		}
		else
		{
			_startTime = Now - progress * Duration;
		}
	}
}
