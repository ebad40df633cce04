/*
 * Base for dialogs shown over the current game scene. Opening scales the dialog in, or leaves that
 * to an Animator, then registers it with the current scene and turns touch controls off. Closing
 * asks the current scene to close it, notifies listeners and plays the Animator's Close state. A
 * data string passes through each step, and if it contains "NO_SFX" the open or close sound is
 * skipped.
 */
using UnityEngine;
using DG.Tweening;
using InControl;

public abstract class BaseGameDialog : BaseGameScene
{
	/// <summary>
	/// A UnityEvent carrying the close data string; it is marked serializable so that listeners can
	/// be assigned in the Inspector.
	/// </summary>
	[System.Serializable]
	public class BaseGameDialogCloseEvent : UnityEngine.Events.UnityEvent<string>
	{
		public BaseGameDialogCloseEvent()
			:base()
		{

		}
	}

	public delegate void OnClosePopDialogAction(GameObject sender);
	public OnClosePopDialogAction onClosePopDialogAction;

	[SerializeField]
	protected BaseGameDialogCloseEvent onCloseEvent = new BaseGameDialogCloseEvent();

	private bool canBeClosedIndirectly = true;
	private bool canBeClosedByPhysicalBackBtn = true;


    /// <summary>
    /// Called with the close data by both OnCloseClicked and OnClose.
    /// </summary>
    public System.Action<string> backBtnCloseAction = null;

	protected BaseGameDialog()
		:base()
	{
	}

	public bool CanBeClosedByPhysicalBackBtn
	{
		set { this.canBeClosedByPhysicalBackBtn = value; }
		get { return this.canBeClosedByPhysicalBackBtn; }
	}

	public bool CanBeClosedIndirectly
	{
		set { this.canBeClosedIndirectly = value; }
		get { return this.canBeClosedIndirectly; }
	}

	public override void OnLoaded(string data)
	{
		if (onLoadEvent != null)
		{
			onLoadEvent.Invoke(data);
		}
	}


    /// <summary>
    /// Asks the current scene to close this dialog first, then runs the callback, then plays the
    /// close sound unless muted. Data may be null.
    /// </summary>
    public virtual void OnCloseClicked(string data = null)
    {
        sceneController.CurrentGameScene.CloseDialog(this, data);

        if(backBtnCloseAction != null)
        {
            backBtnCloseAction(data);
        }


        // "NO_SFX" may appear anywhere in the string, for example "result|NO_SFX".
        if (data != null && data.Contains("NO_SFX"))
        {
            return;
        }

        if(gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.CLOSE);
        }
    }

	public virtual void OnDoneClicked(string data)
	{
		sceneController.CurrentGameScene.CloseDialog(this, data);

        if (gameManager.SOUND_ENABLE)
        {
			AudioController.PlaySfx(SFX_ID.SELECT);
        }
	}

	public virtual void OnOpen(string data)
	{
		Animator animator = this.GetComponent<Animator>();
		// Without an Animator, the transform is tweened to scale (1,1,1) over 0.3 seconds with an
		// overshooting ease.
		if(animator == null)
		{
			this.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);	
		}
		else
		{
			PhoenixDebug.Log("Dialog is using animator");
		}
		
		sceneController.CurrentGameScene.AddDialog (this, data);

        // Touch controls stay disabled while the dialog is open; nothing in this class turns them
        // back on.
        TouchManager.ControlsEnabled = false;
        TouchManager.Instance.enableControlsOnTouch = false;
        if (data != null && data.Contains("NO_SFX"))
        {
            return;
        }

        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.OPEN);
        }
	}

    public virtual void OnClose(string data)
    {
		if (onCloseEvent != null)
		{
			onCloseEvent.Invoke(data);
		}

        if (backBtnCloseAction != null)
        {
            backBtnCloseAction(data);
        }

        Animator animator = this.GetComponent<Animator>();

        // Close is played only while layer 0 is in the "Open" state, so an Animator in any other
        // state is left alone.
        if (animator != null && animator.GetCurrentAnimatorStateInfo(0).IsName("Open"))
        {
            animator.Play("Close");
        }
    }
}
