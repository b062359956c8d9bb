/*
 * Base for pages that slide in and out through Animator states, with a text panel on layer 1 that
 * opens and closes with the keyboard. Open plays the open state and marks the page open after
 * 0.225 s. Close clears that flag at once, plays the close states and runs an optional callback
 * after 0.75 s.
 */
using System;
using System.Collections;
using UnityEngine;

public class LoginSlidingPage : MonoBehaviour
{
    [SerializeField] private Animator animator = null;
    [SerializeField] private KeyboardHelper keyboardHelper = null;

    private bool isOpen;
    public bool IsOpen { get { return this.isOpen; } }
    private bool isTextOpen;

    public void Close()
    {
        if (isOpen)
        {
            Close(null);
        }
    }

    public virtual void Close(Action callback)
    {
        isOpen = false;
        gameObject.SetActive(true);

        animator.Play("Close");

        this.isTextOpen = false;
        animator.Play("TextClose");

        if (callback != null)
        {
            // The object was just activated, so this is false only under an inactive parent; a
            // coroutine cannot start there, so the callback runs at once.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(RunDelayed(callback, 0.75f));
            }
            else
            {
                callback();
            }
        }
    }

    public void Escape()
    {
        Debug.Log(this.gameObject.name);
        Close(null);
    }

    public virtual void Open()
    {
        gameObject.SetActive(true);

        animator.Play("Open");

        this.isTextOpen = false;
        // Starting layer 1 at 90% of TextClose shows the text panel as almost closed straight
        // away.
        animator.Play("TextClose", 1, 0.9f);

        StartCoroutine(RunDelayed(() => { this.isOpen = true; }, .225f));
    }

    /// <summary>
    /// Shared 0.2 s wait that subclasses can use before running an action.
    /// </summary>
    protected IEnumerator SmallDelay(Action callback)
    {
        yield return new WaitForSeconds(0.2f);
        callback();
    }

    private void OnKeyboardChanged(bool value)
    {
        // Keyboard changes are ignored until the open delay has set isOpen.
        if (!isOpen) return;
        StopCoroutine("RunDelayed");

        if (value)
        {
            if (!isTextOpen)
            {
                // Each toggle waits 0.25 s and is played only if the panel is not already in the
                // requested state.
                StartCoroutine(RunDelayed(() =>
                {
                    this.isTextOpen = true;
                    animator.Play("TextOpen");
                }, .25f));
            }
        }
        else
        {
            if (isTextOpen)
            {
                StartCoroutine(RunDelayed(() =>
                {
                    this.isTextOpen = false;
                    animator.Play("TextClose");
                }, .25f));
            }
        }
    }

    private IEnumerator RunDelayed(Action callback, float delay)
    {
        yield return new WaitForSeconds(delay);
        callback();
    }
}
