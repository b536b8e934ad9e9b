using UnityEngine;

/// <summary>
/// The background music: played on the scene's SceneController.Audio, the clip read from the audio bundle
/// (ResourceManager.LoadAudioClip). Mute is kept in PlayerPrefs (ConstantValue.BGMSoundMute, 1 = muted) by the option
/// dialog and read back when each scene starts.
/// </summary>
public static class BGMSoundManager
{
	private static bool _mute;
	private static AudioSource _source;
	private static string _currentPath;

	public static bool Mute
	{
		get { return _mute; }
		set
		{
			_mute = value;
			if (_mute && _source != null)
			{
				_source.Stop();
			}
		}
	}

	/// <summary>Takes the new scene's music source and the saved mute setting (SceneController.Start).</summary>
	public static void Initialize()
	{
		_mute = PlayerPrefs.GetInt(ConstantValue.BGMSoundMute, 0) == 1;
		_currentPath = null;

		SceneController sceneController = Object.FindObjectOfType<SceneController>();
		_source = sceneController != null ? sceneController.Audio : null;
	}

	/// <summary>Plays the music at the path (under the audio bundle) in a loop, unless muted; the same music goes on.</summary>
	public static void ChangeBGM(string path, float volume = 1f)
	{
		if (_currentPath == path && _source != null && (_source.isPlaying || _mute))
			return;

		_currentPath = path;
		if (_source == null)
			return;

		_source.Stop();
		_source.clip = Singleton.Normal<ResourceManager>.Instance.LoadAudioClip(path);
		if (!_mute)
		{
			_source.Play();
		}
	}

	/// <summary>Music on again: the current music plays.</summary>
	public static void MuteOff()
	{
		_mute = false;
		if (_source != null && _source.clip != null && !_source.isPlaying)
		{
			_source.Play();
		}
	}
}
