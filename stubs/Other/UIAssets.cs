// Stands in for two UI assets: ScrollSnapRect (snaps a scroll view to pages) and Joystick (an on-screen stick).
using System;
using UnityEngine;

public class ScrollSnapRect : MonoBehaviour
{
    // The scroll view's content: one child per page.
    public Transform m_container;

    public int CurrentPage { get; private set; }

    public void Init(int startPage) => CurrentPage = ClampPage(startPage);

    // Host side: the player swipes to another page.
    public void SwipeTo(int page) => CurrentPage = ClampPage(page);

    private int ClampPage(int page)
    {
        int pages = m_container != null ? m_container.childCount : 0;
        return Math.Max(0, Math.Min(page, pages - 1));
    }
}

public class Joystick : MonoBehaviour
{
    // The stick's position, each axis in -1..1; the host's input sets it.
    public float Horizontal { get; set; }
    public float Vertical { get; set; }
}
