/*
 * Per-scene MonoBehaviour that keeps a static, lazily found handle to the scene's SceneController,
 * sends the player to the "loading" scene when no one is logged in, and starts the sound and
 * frame-rate managers. RestartGame cancels pending server requests and syncs achievements. In the
 * sync callback it destroys every root object that carries none of the listed camera, UI or
 * platform-service components, then reloads "loading". The static handle is cleared on every scene
 * load, so the next lookup finds the new scene's instance.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Diagnostics;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Boomlagoon.JSON;

public class SceneController : MonoBehaviour
{
	public AudioSource Audio;

	private static SceneController _currentSceneController;

    public static void RestartGame()
	{
		// Restarting from inside the loading scene quits the application instead.
		if (SceneManager.GetActiveScene().name == "loading") 
		{
			Application.Quit ();
			return;
		}

		// 스케줄 중인 모든 서버통신 취소
		Singleton.MonoBehaviour<GameHTTPHandler>.Instance.ClearRequest();
		Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SynchronizationAchievement (json => {
			// DontDestroyOnLoad 설정된 객체 전부 삭제
			var gameObjects = FindObjectsOfType<GameObject> ();
			for (int i = 0; i < gameObjects.Length; i++) {
				// Child objects are skipped because destroying a root destroys them too. Roots
				// holding a camera, canvas, event system, this controller or a listed service
				// component survive the restart.
				if (gameObjects [i].transform.parent != null ||
					gameObjects [i].GetComponentInChildren<Camera> () != null ||
					gameObjects [i].GetComponentInChildren<Canvas> () != null ||
					gameObjects [i].GetComponentInChildren<EventSystem> () != null ||
					gameObjects [i].GetComponentInChildren<SceneController> () != null ||
					gameObjects [i].GetComponentInChildren<CameraController> () != null ||
					gameObjects [i].GetComponentInChildren<AN_InApp_EditorClient> () != null ||
					gameObjects [i].GetComponentInChildren<GoogleCloudMessageService> () != null ||
					gameObjects [i].GetComponentInChildren<OneSignal> () != null ||
					gameObjects [i].GetComponentInChildren<GooglePlayManager> () != null ||
					gameObjects [i].GetComponentInChildren<UM_GameServiceManager> () != null ||
					gameObjects [i].GetComponentInChildren<SA_EditorAd> () != null ||
					gameObjects [i].GetComponentInChildren<AndroidAdMobController> () != null)
					continue;	
				Destroy (gameObjects [i]);
			}

			// 로딩씬으로 이동
			SceneManager.LoadScene ("loading");
		}, null, 0, 0);
	}

	// 메인 카메라에 붙어 있는 SceneController 얻기
	public static SceneController CurrentSceneController()
	{
		if (_currentSceneController == null) 
		{
			// Looks the object up by the GameObject name "SceneController". If none is found, null
			// is returned and the lookup runs again on the next call.
			var mainCamera = GameObject.Find ("SceneController");
			if (mainCamera != null) 
				_currentSceneController = mainCamera.GetComponent<SceneController> ();
		}
		return _currentSceneController;
	}

	protected virtual void Awake()
	{
		SceneManager.sceneLoaded += this.SceneManager_sceneLoaded;

        // When no player is logged in, any scene other than loading switches to loading and
        // returns before the NotificationCenter is cleared.
        if(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData == null || Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.LoggedIn == false)
        {
            if (SceneManager.GetActiveScene().name != "loading")
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("loading", UnityEngine.SceneManagement.LoadSceneMode.Single);
                return;
            }
        }
        Singleton.Normal<NotificationCenter>.Instance.Clear();
	}

	protected virtual void Start()
	{
		// 각 씬의 초기화에서 패스
		BGMSoundManager.Initialize ();
		EffectSoundManager.Initialize ();
		FrameRateManager.Initialize ();
	}

	void OnDestroy()
	{
		SceneManager.sceneLoaded -= this.SceneManager_sceneLoaded;
	}

	void SceneManager_sceneLoaded (Scene scene, LoadSceneMode mode)
	{
		_currentSceneController = null;
	}

	void OnApplicationQuit()
	{
		// Kill runs only when a MainGameManager instance exists, and only after its
		// ApplicationQuit has run.
		if (Singleton.MonoBehaviour<MainGameManager>.Instance != null)
		{
			Singleton.MonoBehaviour<MainGameManager>.Instance.ApplicationQuit();
			// 비정상 종료의 경우 이벤트를 처리할 시점이 없으므로 Process를 강제 종료한다
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}
	}
}
