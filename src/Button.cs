/*
 * Tracks hover and press state for a GUI text button, tinting it red while hovered and raising
 * Click when the mouse is released over it after a press.
 */
using UnityEngine;
using System;

[AddComponentMenu("GUI/Button")]
public class Button : MonoBehaviourExt {
    // state information
    private bool m_hover = false;
    private bool m_down = false;

    public ButtonState state {
        get {
            // Armed needs both press and hover; pressed but off the button reads as normal.
            if(m_down && m_hover)
                return ButtonState.armed;
            else if(m_hover)
                return ButtonState.hover;
            else
                return ButtonState.normal;
        }
    }

    // event notifiers
    public event EventHandler Click;
    
    protected void OnMouseClick() {
        if(Click != null)
            Click(this, EventArgs.Empty);
    }

    // hover in = enter
    public virtual void OnMouseEnter() {
        m_hover = true;
        guiText.material.color = Color.red;
    }

    // mouse down
    public virtual void OnMouseDown() {
        m_down = true;
    }

    // mouse up
    public virtual void OnMouseUp() {
        // Releasing outside the button clears the press without raising Click.
        if(m_hover && m_down) {
            m_down = false;
            OnMouseClick();
        }
        else
            m_down = false;
    }

    // hover out = exit
    public virtual void OnMouseExit() {
        m_hover = false;
        guiText.material.color = Color.white;
    }

    void Update() {
    }
}
