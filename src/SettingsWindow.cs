/*
 * Opens control settings by instantiating a prefab as this window's child, keeping the prefab's
 * local transform values.
 */
using UnityEngine;

public class SettingsWindow : MonoBehaviour
{
    public GameObject _PrefabControlSettings;

    private void Awake()
    {
    }

    public void OnClickControlSetting()
    {
        GameObject ctrlSetting = Instantiate(_PrefabControlSettings);
        ctrlSetting.transform.SetParent(this.transform, false);

    }
}
