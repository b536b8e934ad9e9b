/*
 * Steps a UI Image between transparent and opaque black or white, one frame per call. Each
 * Fade/White method adds dt to the shared _stackedTime, sets alpha by Lerp, and returns true on
 * the frame it finishes, resetting the timer. Initialize must run first to fetch the Image and set
 * both durations to 0.5 seconds.
 */
using UnityEngine;

using UnityEngine.UI;

public class FadeControll : MonoBehaviour 
{
	public enum FadeState {
		BLACK,
		WHITE
	}

	private Image _image;
	public FadeState State
	{
		get;
		private set;
	}

	public float _fadeInTime;
	public float _fadOutTime;
	public float _stackedTime;
	public bool _faded = true;

	public void Initialize() {
		_image = GetComponent<Image>();
		_fadeInTime = 0.5f;
		_fadOutTime = 0.5f;

		State = FadeState.BLACK;
	}

	/// <summary>
	/// Only _fadeInTime changes, and FadeIn and WhiteIn read it. The timer is cleared, so a step
	/// already in progress starts over.
	/// </summary>
	public void SetFadeTime(float time) {
		_fadeInTime = time;
		_stackedTime = 0f;
	}

	public bool FadeIn(float dt) {
		State = FadeState.BLACK;
		bool isEnd = false;
		
		_stackedTime += dt;

		// Lerp clamps its ratio, so alpha reaches exactly 0 once _stackedTime passes _fadeInTime.
		// With 0.5 s duration and 0.2 s stacked, alpha is 0.6.
		float newValue = Mathf.Lerp(1f, 0f, _stackedTime / _fadeInTime);

		if (newValue > 0f)
			_image.color = new Color(0, 0, 0, newValue);
		else {
			_image.color = Color.clear;
			_faded = false;
			isEnd = true;
			_stackedTime = 0f;
		}

		return isEnd;
	}

	public bool FadeOut(float dt) {
		State = FadeState.BLACK;
		bool isEnd = false;

		_stackedTime += dt;

		float newValue = Mathf.Lerp(0f, 1f, _stackedTime / _fadOutTime);

		if (newValue <1f)
			_image.color = new Color(0, 0, 0, newValue);
		else {
			_image.color = Color.black;
			_faded = true;
			isEnd = true;
			_stackedTime = 0f;
		}

		return isEnd;
	}

	public bool WhiteIn(float dt) {
		State = FadeState.WHITE;

		
		bool isEnd = false;

		_stackedTime += dt;

		float newValue = Mathf.Lerp(1f, 0f, _stackedTime / _fadeInTime);

		if(newValue > 0f) 
			_image.color = new Color(255, 255, 255, newValue);
		else {
			_image.color = Color.clear;
			_faded = false;
			isEnd = true;
			_stackedTime = 0f;
		}

		return isEnd;
	}

	public bool WhiteOut(float dt) {
		State = FadeState.WHITE;
		
		
		bool isEnd = false;

		_stackedTime += dt;

		float newValue = Mathf.Lerp(0f, 1f, _stackedTime / _fadOutTime);

		if (newValue < 1f)
			_image.color = new Color(255, 255, 255, newValue);
		else {
			_image.color = Color.white;
			_faded = true;
			isEnd = true;
			_stackedTime = 0f;
		}
		return isEnd;
	}
}
