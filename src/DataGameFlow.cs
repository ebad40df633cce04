/*
 * Base class for game flows. It finds the scene's GameManager on construction, and Init then reads
 * the current scene and its ads manager. Subclasses override OnStartFlow, UpdateFlow and
 * OnCompleteFlow, and the base OnCompleteFlow passes its result to the callback given to Init.
 */
using MyClasses;
using UnityEngine;
using UnityEngine.UI;

public class DataGameFlow {

	
	protected GameManager gameManager;
    protected AdsManager adsManager;
	protected BaseGameScene currentScene;

    public delegate void CBOnComplete(bool status);
    CBOnComplete cbOnComplete = null;
    public BaseGameDialog prefabLoadingAd;
    protected DialogLoadingAd mDialogLoadingAd;
    protected int mCurSlotIndex;

    protected DataGameFlow()
	{
		if(gameManager == null)
		{
			gameManager = GameObject.FindObjectOfType<GameManager>();
		}
	}

    ~DataGameFlow() {
        cbOnComplete = null;
    }

    public virtual void OnStartFlow(int index) { 
    }

    /// <summary>
    /// Does nothing when Init got no callback; otherwise the status goes straight to it.
    /// </summary>
    public virtual void OnCompleteFlow(bool status)
    {
        if (cbOnComplete != null)
        {
            cbOnComplete(status);
        }
    }

    /// <summary>
    /// Must run before adsManager or currentScene are used, since both are only set here.
    /// </summary>
    public void Init(CBOnComplete cb = null)
    {
        cbOnComplete = cb;
        currentScene = gameManager.CurrenetScene;
        adsManager = currentScene.GameSceneComponent.GetAdsManager();
    }

    public void SetDialogLoadingAd(BaseGameDialog prefabloadingad)
    {
        prefabLoadingAd = prefabloadingad;
    }

    public virtual void UpdateFlow() { 
    
    }
}
