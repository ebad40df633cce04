/*
 * On Start, finds the Text on the same GameObject, centers it and sets its text to an empty
 * string.
 */
using UnityEngine;
using UnityEngine.UI;

public class buildVersion : MonoBehaviour
{

    Text versionLabel;

    void Start()
    {

        string versionstring = Application.version;
        versionLabel = GetComponent<Text>();
        versionLabel.alignment = TextAnchor.MiddleCenter;
        versionLabel.text = "";
    }

    void Update()
    {

    }
}
