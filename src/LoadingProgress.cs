using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GameAnalytics;

public class LoadingProgress : MonoBehaviour
{
	public GameObject afterPreloaderPrefab;
	AfterPreloaderScript afterPreloader;
	bool isAfterPreloaderScreenAnimatonEnd;
	public Text loadingProgressText;
	public Text versionText;

	void Awake()
	{
	}

	void OnDestroy()
	{
	}

	void OnCriticalError()
	{
		StopAllCoroutines();
	}

	void OnLoadingTextChange(string text)
	{
		loadingProgressText.text = text;
	}

	void Start()
	{
		if (versionText != null && !string.IsNullOrEmpty(Application.version))
		{
			versionText.text = "v " + Application.version;	
		}

		if(GameManagersScript.isFirstLaunch)
		{
			afterPreloader = Instantiate<GameObject>(afterPreloaderPrefab).GetComponent<AfterPreloaderScript>();
			GameManagersScript.isFirstLaunch = false;
			StartCoroutine(EntryPoint());
		}
		else
		{
			StartCoroutine(LoadScene(GameManagersScript.CurrentScene));
		}
	}

	public IEnumerator LoadScene(Scenes scene)
	{
		StartCoroutine(ShowLoadingTexts());

		switch (scene)
		{
			case Scenes.Album:
				yield return StartCoroutine(GetLevel());
				yield return StartCoroutine(LoadImageContainerData());
				break;
			case Scenes.WorldMap:
                yield return StartCoroutine(CheckGameVersion());
				yield return StartCoroutine(GetCities());
				yield return StartCoroutine(GameManagersScript.PreLoadMapTexture());
				break;
			case Scenes.GameLevel:
				yield return StartCoroutine(FileManager.LoadImage(ServerInteractionScript.CurrentLevel));
				GameManagersScript.image = FileManager.ImageSprite;
                AnalyticsV2.Enter();
				break;
			default:
				break;
		}
		
		AsyncOperation loadingOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(GameManagersScript.scenes[scene]);
		while (!loadingOperation.isDone)
		{
			yield return null;
		}
	}

	public IEnumerator ShowLoadingTexts()
	{
		List<string> textArray = new List<string>(GameManagersScript.Localization.loadingTextsArray);
		while(textArray.Count > 0)
		{
			string loadText = textArray[UnityEngine.Random.Range(0, textArray.Count)]; 
			textArray.Remove(loadText);
			yield return StartCoroutine(UpdateLoadingText(loadText, 10, 5f));
		}

		StartCoroutine(ShowLoadingTexts());
	}

    public IEnumerator UpdateLoadingText(string text, int coutOfCycles, float duration)
	{
		float oneStepDuration = duration / coutOfCycles;
		int dotStep = 0;

		for(int i=0; i<coutOfCycles; i++)
		{
            OnLoadingTextChange(text + FormDotsText(dotStep));
			dotStep++;
			dotStep = dotStep % 3;

			yield return new WaitForSeconds(oneStepDuration);
		}
	}

	string FormDotsText(int count)
	{
		string result = ".  ";
		for(int i=0; i<count; i++)
		{
			result = "." + result.Remove(result.Length - 1, 1);
		}
		return result;
	}

	public IEnumerator CheckGameVersion()
	{
        yield return ServerInteractionScript.GetVersion();
        if (!ServerInteractionScript.isActualGameVersion)
        {
            ModalWindowsType type = ModalWindowsType.InvalidGameVersion;
            Transform canvasTransform = GameObject.Find("SplashScreenCanvas").transform;
            Dictionary<ModalWindowsParameters, object> parameters = new Dictionary<ModalWindowsParameters, object>()
            {
                { ModalWindowsParameters.CloseAction, (UnityAction)GameManagersScript.ExitGame },
                { ModalWindowsParameters.TryAction, (UnityAction)delegate() {
                                                                                     GameManagersScript.OpenGameInStore();
                                                                                     GameManagersScript.ExitGame();
                                                                                    }
                },
                { ModalWindowsParameters.TryButtonText, GameManagersScript.Localization.invalidGameVersion_UpdateButton },
                { ModalWindowsParameters.Message, GameManagersScript.Localization.invalidGameVersion_WindowText }
            };
            ModalWindowsManager.CreateModalWindow(type, canvasTransform, parameters);

            while (true)
            {
                yield return null;
            }
        }
	}

	public IEnumerator EntryPoint()
	{
		StartCoroutine(PlayAfterPreloaderScreenAnimaton());
		yield return StartCoroutine(FileManager.LoadSettings());
		yield return StartCoroutine(FileManager.LoadLocalization());
		yield return new WaitUntil(() => isAfterPreloaderScreenAnimatonEnd);
		ADManager.LoadBothSafe();
		yield return StartCoroutine(Authorization());
	}

	IEnumerator PlayAfterPreloaderScreenAnimaton()
	{
		yield return StartCoroutine(afterPreloader.PlayAfterPreloadingScreenAnimation());
		isAfterPreloaderScreenAnimatonEnd = true;
	}

	IEnumerator Authorization()
	{
		yield return StartCoroutine(ServerInteractionScript.Authorization());
		List<UnityAction> actions = new List<UnityAction>() {TryAuthAgain};
		try 
		{
			ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Auth, GameManagersScript.ExitGame, actions);
			if(!ServerInteractionScript.IsError)
			{
				if(ServerInteractionScript.AuthResponce.isNew)
				{
					DgLog.Log("[Loading Process] New user");
					StartCoroutine(RegisterUser());
				}
				else
				{
					DgLog.Log("[Loading Process] Old user");
					StartCoroutine(GetTime());
				}
			}
		}
		catch (ServerInteractionException e)
		{
			DgLog.Log("[Loading Process] Error in Authorization: " + e.Message);
		}
		catch(Exception e)
		{
			DgLog.Log("[Loading Process] Error in Authorization: " + e);
			EventManager.onError.Call(0, e.Message,
                                      delegate() { GameManagersScript.ExitGame(); },
                                      actions);
		}
	}

	IEnumerator RegisterUser()
	{
		string platform = "ANDROID";
		#if UNITY_EDITOR
		platform = "EDITOR";
		#endif
        yield return StartCoroutine(ServerInteractionScript.RegisterUser("User" + Guid.NewGuid().ToString(), platform, null));
		List<UnityAction> actions = new List<UnityAction>() {TryRegisterAgain};
		try
		{
			ServerInteractionScript.DeserializeServerResponse(ServerResponceType.User, GameManagersScript.ExitGame, actions);
			StartCoroutine(Authorization());
			Analytics.Register();
            AnalyticsV2.Register();
		}
		catch (ServerInteractionException e)
		{
			DgLog.Log("[Loading Process] Error in Register User: " + e.Message);
		}
		catch(Exception e)
		{
			DgLog.Log("[Loading Process] Error in Register User: " + e.Message);
			EventManager.onError.Call(0, e.Message,
                                      delegate() { GameManagersScript.ExitGame(); },
                                      actions);
		}
	}

	IEnumerator GetUserState()
	{
		yield return StartCoroutine(ServerInteractionScript.GetUserState(null, null));
		List<UnityAction> actions = new List<UnityAction>() {TryGetUserStateAgain};
		try
		{
			ServerInteractionScript.DeserializeServerResponse(ServerResponceType.UserState, GameManagersScript.ExitGame, actions);
			if(ServerInteractionScript.SetFirstSity)
			{
				StartCoroutine(SetNewUserInTutorCity());
			}
			else
			{
				StartCoroutine(LoadScene(GameManagersScript.CurrentScene));
			}
		}
		catch(ServerInteractionException e)
		{
			DgLog.Log("[Loading Process] Error in User State: " + e.Message);
		}
	}

	public IEnumerator GetTime()
	{
		yield return StartCoroutine(ServerInteractionScript.GetTime());
		List<UnityAction> actions = new List<UnityAction>() {TryGetTime};
		try
		{
			ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Time, GameManagersScript.ExitGame, actions);
			StartCoroutine(GetUserState());
		}
		catch (ServerInteractionException e)
		{
			DgLog.Log("[Loading Process] Error in GetTime: " + e.Message);
		}
		catch(Exception e)
		{
			DgLog.Log("[Loading Process] Error in GetTime: " + e.Message);
			EventManager.onError.Call (0, e.Message,
                                       delegate() { GameManagersScript.ExitGame(); },
                                       actions);
		}
	}
	
    public void TryGetTime()
    {
        StartCoroutine(GetTime());
    }

	public IEnumerator SetNewUserInTutorCity()
	{
        yield return StartCoroutine(ServerInteractionScript.FirstCity(GameManagersScript.PuzzlandTutorCityAbbr));
		List<UnityAction> actions = new List<UnityAction>() {TrySetFirstCityAgain};
		try
		{
			ServerInteractionScript.DeserializeServerResponse(ServerResponceType.FirstCity, GameManagersScript.ExitGame, actions);
			StartCoroutine(GetUserState());
		}
		catch (ServerInteractionException e)
		{
			DgLog.Log("[Loading Process] Error in SetNewUserInTutorCity: " + e.Message);
		}
	}

	void TrySetFirstCityAgain()
	{
		StartCoroutine(SetNewUserInTutorCity());
	}

	IEnumerator GetLevel()
	{
		yield return StartCoroutine(ServerInteractionScript.LoadLevels());
		List<UnityAction> actions = new List<UnityAction>() {TryLoadScene};
		try 
		{
			ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Level, GameManagersScript.ExitGame, actions);
		}
		catch( ServerInteractionException e )
		{
			DgLog.Log("[Loading Process] Error in Get Level: " + e.Message);
		}
	}

	IEnumerator GetCities()
	{
		yield return StartCoroutine(ServerInteractionScript.LoadCities());
		List<UnityAction> actions = new List<UnityAction>() {TryLoadScene};
		try 
		{
			ServerInteractionScript.DeserializeServerResponse(ServerResponceType.City, GameManagersScript.ExitGame, actions);
		}
		catch( ServerInteractionException e )
		{
			DgLog.Log("[Loading Process] Error in Get Counties: " + e.Message);
		}
		catch( Exception e )
		{
			DgLog.Log("[Loading Process] Error in Get Counties: " + e.Message);
			EventManager.onError.Call(0, e.Message,
                                      delegate() { GameManagersScript.ExitGame(); },
                                      actions);
            StopAllCoroutines();
		}
	}

	IEnumerator LoadImageContainerData()
	{
		GameManagersScript.imageContainerData = new List<ImageContainerData>();
        for (int i = 0; i < ServerInteractionScript.Levels.Length; i++)
		{
			yield return StartCoroutine(FileManager.LoadPreviewImage(ServerInteractionScript.Levels[i]));
			Sprite previewImage = FileManager.ImageSprite;
			FileManager.ClearBufferSprite();

			Sprite topUserAvatarImage = null;
			if(ServerInteractionScript.Levels[i].RelatedBestUser != null && ServerInteractionScript.Levels[i].RelatedBestUser.image != null)
			{
				yield return StartCoroutine(FileManager.LoadTopUserAvatar(ServerInteractionScript.CurrentCity, ServerInteractionScript.Levels[i]));
				topUserAvatarImage = FileManager.ImageSprite;
				FileManager.ClearBufferSprite();
			}
			GameManagersScript.imageContainerData.Add(new ImageContainerData(ServerInteractionScript.Levels[i], previewImage, topUserAvatarImage));
		}
		FileManager.LoadingPrefixText = null;
	}

	void TryLoadScene()
	{
		StartCoroutine(LoadScene(GameManagersScript.CurrentScene));
	}

	void TryAuthAgain()
	{
		StartCoroutine(Authorization());
	}

	void TryRegisterAgain()
	{
		StartCoroutine(RegisterUser());
	}

	void TryGetUserStateAgain()
	{
		StartCoroutine(GetUserState());
	}
}
