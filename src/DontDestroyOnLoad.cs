/*
 * Keeps the GameObject it is attached to alive across scene loads, starting from its Start call.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }
}
