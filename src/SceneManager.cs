/*
 * Keeps one persistent scene controller that loads scenes asynchronously and opens or closes a
 * loading screen around the change. The static getter creates a host object on first access. Awake
 * keeps the first instance alive across scene loads and destroys any later duplicate. ChangeScene
 * saves player data and refuses to start while another load is pending; otherwise it runs a
 * coroutine that reports progress through an optional callback and records the finished scene. The
 * loading-screen methods share one field for the open loading UI, so only one can be open at a
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MovementEffects;
using Senia;
using Story;

public class SceneManager : MonoBehaviour
{
    public const string SCENE_NAME_HOME_TOP = "HomeTop";
    public const string SCENE_NAME_BATTLE = "Battle";

    private static SceneManager m_instance;

    public static SceneManager instance
    {
        get
        {
			if(m_instance == null)
			{
				// AddComponent runs Awake at once, which registers this instance and marks it
				// persistent before this assignment repeats it.
				m_instance = new GameObject("SceneManager").AddComponent<SceneManager>();
			}
            return m_instance;
        }
    }

    GameObject currentLoadingUI = null;

    private void Awake()
    {
        Debug.Log("!! SceneManager Awake ===================");
	    // A second instance, such as one placed in a loaded scene, destroys its own object and
	    // leaves the registered one in place.
	    if (m_instance != null && m_instance != this)
	    {
		    Debug.LogError("SceneManager has been instantiated.");
		    Destroy(this.gameObject);
	    }
	    else
	    {
		    DontDestroyOnLoad(this.gameObject);
		    m_instance = this;
		    this.gameObject.name = "SceneManager";
	    }
	    // These calls only log the child hierarchy and every Text beneath this object.
	    OnShowChild(transform);
	    OnShowText(transform);
	    
	    Debug.Log("!! end SceneManager Awake ===================");
    }

    //현재 전환중인 씬명 프로퍼티 - SceneManager.instance.CurrentLoadingScene
    public string CurrentLoadingScene
    {
        get;
        private set;
    }

    //이전 씬명 프로퍼티 - SceneManager.instance.CurrentSceneName
    public string CurrentSceneName
    {
        get;
        private set;
    }

    public bool IsEdLoading
    {
        get;
        private set;
    }

    public IEnumerator<float> StartOpenEdLoadingUI()
    {
	    Debug.Log("!! SceneManager StartOpenEdLoadingUI ===========");
	    
	    // If a loading UI is already open, this returns at once, so IsEdLoading stays unchanged
	    // and no second UI opens.
	    if(currentLoadingUI != null)
		    yield break;

	    IsEdLoading = true;
	    UIManager.instance.OpenUI<LoadingUI>("UI/ui_loading", (ui) =>
	    {
		    ui.ED_Setup();
		    currentLoadingUI = ui.gameObject;
	    });

	    // OpenUI hands back the UI through its callback, so this waits frame by frame until the
	    // field is set. A caller yielding on this coroutine then resumes after a further 0.6
	    // seconds.
	    while(currentLoadingUI == null)
        {
            yield return Timing.WaitForOneFrame;
        }

        yield return Timing.WaitForSeconds(0.6f);
    }
    
    public IEnumerator<float> StartOpenLoadingUI(bool isFirstLoadingUI = false)
    {
	    Debug.Log("!! SceneManager StartOpenLoadingUI ========");
	  
	    if(currentLoadingUI != null)
		    yield break;

	    if (isFirstLoadingUI)
	    {
		    UIManager.instance.OpenUI<FirstLoadingUI>("UI/ui_firstloading", (ui) =>
		    {
			    currentLoadingUI = ui.gameObject;
		    });
	    }
	    else
	    {
		    UIManager.instance.OpenUI<LoadingUI>("UI/ui_loading", (ui) =>
		    {
			    currentLoadingUI = ui.gameObject;
		    });
	    }

	    while(currentLoadingUI == null)
        {
            yield return Timing.WaitForOneFrame;
        }

        yield return Timing.WaitForSeconds(0.6f);
    }

    public void CloseLoadingUI()
    {
        UIManager.instance.CloseUI(currentLoadingUI, null, UIManager.TransferEffect.FADE);
        // Clearing the field lets the next StartOpen call open a new loading UI.
        currentLoadingUI = null;
    }

    public void CloseEdLoadingUI()
    {
        // currentLoadingUI stays set here, so CloseLoadingUI is still needed before another
        // loading UI can open.
        currentLoadingUI.GetComponent<LoadingUI>().CloseEdLoading();
        IsEdLoading = false;
    }

	public void UpdateFirstUiLoadingValue(float progress)
	{
		// For a regular LoadingUI this finds nothing and the progress is ignored. currentLoadingUI
		// itself must not be null.
		FirstLoadingUI loadingUI = currentLoadingUI.GetComponent<FirstLoadingUI>();
		if (loadingUI != null)
		{
			loadingUI.UpdateLoadingValue(progress);
		}
	}

    #region Scene Loading

	/// <summary>
	/// progress is -1 when the load could not start, async.progress while loading, and 1 on
	/// completion. isDone is true in the first and last cases.
	/// </summary>
	public delegate void LoadingSceneCallback(string sceneName, float progress, bool isDone, params object[] paramObj);

	public void ChangeScene(string sceneName, LoadingSceneCallback loadingCB = null, params object[] paramObj)
	{
		// The save runs even when the change is refused just below.
		SeniaPlayerData.SaveToPlayerPrefs(false);
		if (string.IsNullOrEmpty(this.CurrentLoadingScene) == false)
		{
			Debug.LogError("ChangeScene: m_currentLoadingScene=" + this.CurrentLoadingScene);
			return;
		}

		Debug.Log("ChangeScene: sceneName=" + sceneName);
		this.CurrentLoadingScene = sceneName;
		Timing.RunCoroutine(StartLoadingScene(sceneName, loadingCB, paramObj));
	}

	private IEnumerator<float> StartLoadingScene(string sceneName, LoadingSceneCallback loadingCB, params object[] paramObj)
	{
		AsyncOperation async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
		
		// 에러 발생함. Scene이 등록되어있지 않을 수 있습니다. FileManager에 등록 확인.
		if (async == null)
		{
			// Clearing the pending name lets a later ChangeScene start.
			this.CurrentLoadingScene = null;
			if (loadingCB != null)
				loadingCB(sceneName, -1f, true, paramObj);
			yield break;
		}

		// 씬 로딩이 끝날때가지 무한루프, 끝났다면 탈출하고 자원 반환
		while (async.isDone == false)
		{
			if (loadingCB != null)
				loadingCB(sceneName, async.progress, false, paramObj);
			yield return Timing.WaitForOneFrame;
		}

		// The scene counts as current only once isDone is true.
		this.CurrentSceneName = this.CurrentLoadingScene;
		this.CurrentLoadingScene = null;
		if (loadingCB != null)
			loadingCB(sceneName, 1f, true, paramObj);
	}
    
    #endregion

    #region test
    
    /// <summary>
    /// Depth-first: each child is logged, then its own children.
    /// </summary>
    private void OnShowChild(Transform parent)
    {
	    for (int i = 0; i < parent.childCount; i++)
	    {
		    Debug.Log("!!父对象的名字是"+parent.name+"子对象的名字是"+parent.GetChild(i).name);
		    OnShowChild(parent.GetChild(i));
	    }
    }
    
    private void OnShowText(Transform tr)
    {
	    Text[] texts = tr.GetComponentsInChildren<Text>();
	    for (int i = 0; i < texts.Length; i++)
	    {
		    Debug.Log("!!字体父对象的名字是："+texts[i].transform.parent.name+"字体的名字是："+texts[i].transform.name+"字体是"+texts[i].text);
	    }
    }

    #endregion
}
