/*
 * Loads sprites, audio clips and prefabs on demand and caches each one by its request path, so a
 * repeated path returns the object loaded first. Sprites whose path starts with "shop_icon" come
 * from the image asset bundle, and all other sprites come from Resources under "images/". Audio
 * comes from the audio bundle, and prefabs come from Resources under "prefabs/".
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.CodeDom;

public class ResourceManager : Singleton.Normal<ResourceManager>
{
	private readonly IDictionary<string, Sprite> _spritesDictionary = new Dictionary<string, Sprite>();
	private readonly IDictionary<string, AudioClip> _audioClipsDictionary = new Dictionary<string, AudioClip>();
	private readonly IDictionary<string, GameObject> _prefabsDictionary = new Dictionary<string, GameObject>();

	public override void Instantiate() 
	{
		base.Instantiate ();

		// 미리 게임 중에 나올 사운드 로딩
		LoadAudioClip ("hit/se_hit_basic_p_3");
		LoadAudioClip ("hit/se_hit_basic_p_4");
		LoadAudioClip ("cast/se_cast_attack_3");
		LoadAudioClip ("cast/se_cast_skill");
	}

    public Sprite LoadSprite(string path)
    {
        if (_spritesDictionary.ContainsKey(path) == false)
        {
            // IndexOf == 0 means the path begins with "shop_icon". A failed load returns null
            // without caching, so the next call retries it.
            var sprite = path.IndexOf("shop_icon") == 0
                ? Singleton.MonoBehaviour<BundleManager>.Instance.GetResourceByPath<Sprite>(BundleManager.BundleType.images, path)
                : Resources.Load<Sprite>(string.Format("images/{0}", path));
            if(sprite == null)
            {
                return null;
            }
            _spritesDictionary[path] = sprite;
        }
        var value = _spritesDictionary[path];
        return value;
    }

    /// <summary>
    /// Uses the same lookup as LoadSprite, but the result is never stored in the cache or read from
    /// it.
    /// </summary>
    public Sprite LoadSpriteNoPooling(string path)
    {
        var sprite = path.IndexOf("shop_icon") == 0
            ? Singleton.MonoBehaviour<BundleManager>.Instance.GetResourceByPath<Sprite>(BundleManager.BundleType.images, path)
            : Resources.Load<Sprite>(string.Format("images/{0}", path));
        if (sprite == null)
        {
            return null;
        }
        return sprite;
    }

	public AudioClip LoadAudioClip(string path)
	{
		if (string.IsNullOrEmpty (path))
			return null;

		// 이전에 로딩한 게 없을 경우 로딩하고 로딩한 데이터를 저장한다.
		if (!_audioClipsDictionary.ContainsKey (path)) 
		{
			// 번들에서 리소스 데이터를 가져온다.
			AudioClip clip = Singleton.MonoBehaviour<BundleManager>.Instance.GetResourceByPath<AudioClip> (BundleManager.BundleType.audio, path.ToLower());
			// A null clip is returned without being cached, so a missing sound is looked up again
			// on every call.
			if (clip == null)
				return clip;

			// 번들로는 Jump 사운드, JUMP사운드를 구분하지 못한다. LoadFromCache 등 다른 함수를 사용해 체크해봤지만 잘 안되므로 그냥 저장하는 거로..
			_audioClipsDictionary [path] = clip;
		}

		return _audioClipsDictionary [path];
	}

	public GameObject LoadPrefab(string path)
	{
		if (!_prefabsDictionary.ContainsKey (path))
		{
			// Unlike the other loaders, this one caches a null prefab too, so a missing prefab is
			// not retried.
			GameObject prefab = Resources.Load<GameObject> (string.Format ("prefabs/{0}",path));
			_prefabsDictionary [path] = prefab;
		}
		return _prefabsDictionary [path];
	}
}
