using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes an image glow while IsUpdate is on (an active player skill's button): its colour goes back and forth between
/// its own colour and GlowColor; off, it takes its own colour again.
/// </summary>
[RequireComponent(typeof(Image))]
public class UIImageColorAnimator : MonoBehaviour
{
	public Color GlowColor = Color.yellow;
	public float Period = 1f;

	private Image _image;
	private Color _baseColor;
	private bool _isUpdate;
	private float _startTime;

	public bool IsUpdate
	{
		get { return _isUpdate; }
		set
		{
			if (_isUpdate == value)
				return;
			_isUpdate = value;
			_startTime = Time.time;
			if (!value && _image != null)
				_image.color = _baseColor;
		}
	}

	private void Awake()
	{
		_image = GetComponent<Image>();
		_baseColor = _image.color;
	}

	private void Update()
	{
		if (!_isUpdate)
			return;
		var phase = ((Time.time - _startTime) / Period) % 1f;
		_image.color = Color.Lerp(_baseColor, GlowColor, phase < 0.5f ? phase * 2f : 2f - phase * 2f);
	}
}
