/*
 * One of a pair of tab buttons that swap between an active and an inactive visual. Clicking an
 * inactive tab turns it on and runs its callback, and clicking an active one does nothing.
 * DeActiveTap lets the other tab's callback switch this one off without running this tab's
 * callback.
 */
using UnityEngine;

public class TapButtonController : MonoBehaviour
{
    public GameObject mActiveObj;
    public GameObject mInActiveObj;

    bool mIsActive;

    public System.Action showLeaderboardAction;

    void Start ()
    {
		
    }
	
    void Update ()
    {
		
    }

    /// <summary>
    /// Sets the starting state without running the callback.
    /// </summary>
    public void Init(bool active, System.Action callback = null)
    {
        showLeaderboardAction = callback;
        mIsActive = active;

        mActiveObj.SetActive(mIsActive);
        mInActiveObj.SetActive(!mIsActive);
    }

    /// <summary>
    /// Clicking only ever turns a tab on; it can only be turned off through DeActiveTap.
    /// </summary>
    public void OnTapClicked()
    {
        if (mIsActive)
            return;

        mIsActive = !mIsActive;

        mActiveObj.SetActive(mIsActive);
        mInActiveObj.SetActive(!mIsActive);

        if(showLeaderboardAction != null)
        {
            showLeaderboardAction();
        }
    }

    public void DeActiveTap()
    {
        if (!mIsActive)
            return;

        mIsActive = false;

        mActiveObj.SetActive(mIsActive);
        mInActiveObj.SetActive(!mIsActive);
    }
}
