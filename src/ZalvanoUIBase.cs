/*
 * Base class for UI panels. Awake caches the panel's own GameObject and CanvasGroup. Closing goes
 * through UIManager with the panel's transferEffect. Asset loads are guarded by an isDestroyed
 * flag that OnDestroy sets.
 */
using UnityEngine;

public class ZalvanoUIBase : MonoBehaviour
{
	public UIManager.TransferEffect transferEffect;

	public bool CanReturnBtnClose = true;
	public bool isEnableBlocker;

	protected const string SOUNDFX_BTN_SOUND_OPEN = "btn_open";
	protected const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";

	protected GameObject uiGameObject;
	private CanvasGroup baseCanvasGroup;

	private bool isDestroyed = false;

	void Awake ()
	{
		this.uiGameObject = gameObject;
		this.baseCanvasGroup = GetComponent<CanvasGroup> ();
	}

	/// <summary>
	/// If the panel was destroyed by the time the load finishes, the loaded object is destroyed and
	/// onComplete is not called.
	/// </summary>
	protected void LoadGameObject<T>(string bundlePrefabName, ResourceManager.LoadComplete<T> onComplete) where T:Component
	{
		ResourceManager.instance.LoadGameObject(bundlePrefabName, delegate( T go ) {
			if(isDestroyed)
			{
				//既になくなってるパネルのロードコールバックが呼ばれる時があるかも
				Debug.LogError("LoadGameObject: ui is destroyed, bundlePrefabName=" + bundlePrefabName);
				Destroy(go.gameObject);
			}
			else
			{
				onComplete(go);
			}
		});

	}

	public void SetInteractable (bool enable)
	{
		if(this.baseCanvasGroup != null)
			this.baseCanvasGroup.interactable = enable;
		else
			Debug.LogError("ZalvanoUIBase: UI需要有CanvasGroup");
	}

    public virtual void OnClickCloseBtn ()
    {
		UIManager.instance.CloseUI (this.gameObject, null, transferEffect);
    }

	/// <summary>
	/// Subclasses that override this must call base, or the load guard never sees the panel as
	/// destroyed.
	/// </summary>
	protected virtual void OnDestroy()
	{
		isDestroyed = true;
	}
}
