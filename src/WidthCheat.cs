/*
 * Sets a horizontal layout's spacing to -79 while this component is enabled and to -310 while it
 * is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class WidthCheat : MonoBehaviour
{
    public HorizontalLayoutGroup horizontalLayoutGroup;

    void OnEnable()
    {
        horizontalLayoutGroup.spacing = -79;
    }

    void OnDisable()
    {
        horizontalLayoutGroup.spacing = -310;
    }

}
