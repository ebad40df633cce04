/*
 * A UI button that plays an Animator "Pressed" trigger on pointer down and raises its serialized
 * onClick event a tenth of a second later. Start caches the Animator, so it must have run before
 * the first press. The delay gives the press animation time to start before listeners run.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class AnimatedButton : UIBehaviour, IPointerDownHandler, IEventSystemHandler
{
    [Serializable]
    public class ButtonClickedEvent : UnityEvent
    {

    }

    private Animator m_animator;

    public bool interactable = true;

    [SerializeField]
    private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

    public ButtonClickedEvent onClick
    {
        get
        {
            return m_OnClick;
        }
        set
        {
            m_OnClick = value;
        }
    }

    protected override void Start()
    {
        base.Start();
        m_animator = GetComponent<Animator>();
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        // Only the left pointer button counts, and a cleared interactable flag stops the press
        // before any animation.
        if (eventData.button != PointerEventData.InputButton.Left || !interactable)
        {
            return;
        }
        Press();
    }

    private void Press()
    {
        if (!IsActive())
        {
            return;
        }
        m_animator.SetTrigger("Pressed");
        // Invoke finds the method by its name string, so renaming InvokeOnClickAction would
        // silently stop the click from firing.
        Invoke("InvokeOnClickAction", 0.1f);
    }

    private void InvokeOnClickAction()
    {
        m_OnClick.Invoke();
    }
}
