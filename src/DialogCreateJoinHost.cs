/*
 * One dialog for both joining a host and showing a created one. OnOpen with "Join" shows the join
 * panel with empty input and makes the confirm button call OnJoinHostClick. Any other data is
 * shown as the host text, and confirm closes the dialog. The loading indicator is hidden on open,
 * shown by a join attempt, and hidden again by FineServer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogCreateJoinHost : BaseGameDialog
{
    enum DialogHostType
    {
        CLIENT,
        HOST,
        NONE
    }

    [SerializeField]
    private GameObject ObCreateHost;
    [SerializeField]
    private GameObject ObJoinHost;
    [SerializeField]
    private Text CreateTitle;
    [SerializeField]
    private Text CreateContent;
    [SerializeField]
    private Text JointTitle;
    [SerializeField]
    private InputField inputText;
    [SerializeField]
    private Button btnConrirm;
    [SerializeField]
    private GameObject ObLoading;
    /// <summary>
    /// Stays NONE until OnOpen sets it.
    /// </summary>
    private DialogHostType hostType = DialogHostType.NONE;



    void Start()
    {

    }
    public override void OnOpen(string data)
    {
        base.OnOpen(data);
        if(data == "Join")
        {
            hostType = DialogHostType.CLIENT;
            inputText.text = string.Empty;
            ObJoinHost.SetActive(true);
            btnConrirm.onClick.AddListener(()=>{OnJoinHostClick();});
        }
        else 
        {
            hostType = DialogHostType.HOST;
            CreateContent.text = data;
            ObCreateHost.SetActive(true);
            btnConrirm.onClick.AddListener(()=>{OnCloseClicked("");});
        }
        ObLoading.SetActive(false);
    }
    void Update()
    {
    }

    void OnJoinHostClick()
    {
        // Only an empty string is refused; whitespace gets through.
        if(inputText.text == string.Empty)
            return;
        ObLoading.SetActive(true);
        // Started by name, so the string must match the coroutine's method name exactly.
        StartCoroutine("FineServer");
    }

    IEnumerator FineServer()
    {
        // Hides the indicator at once, then waits one frame before ending.
        ObLoading.SetActive(false);
        yield return null;
    }

    public override void OnCloseClicked(string data)
    {
        base.OnCloseClicked(data);
    }
}
