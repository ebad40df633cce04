/*
 * Caches the Animator that RequireComponent ensures is on the same object; the toggle method does
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class SoundButton : MonoBehaviour
{
    private Animator anim;

    
    void Start ()
    {
        anim = GetComponent<Animator>();

    }

    private void ToggleSoundButton()
    {
        
    }
    
}
