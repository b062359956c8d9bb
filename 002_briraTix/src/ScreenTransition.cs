/*
 * Full-screen fade overlay kept as a singleton. FadeOut makes the canvas group block input, sets
 * the label text, waits 0.1 seconds, plays the FadeOut animation and calls the callback 1.5
 * seconds later, so the callback must not be null. FadeIn releases input at once and plays FadeIn
 * after 0.1 seconds, unless the animator's base layer is already in its Empty or FadeIn state.
 */
using System;
using System.Collections;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using UnityEngine;

public class ScreenTransition : MonoBehaviourSingleton<ScreenTransition>
{
	/// <summary>
	/// All three messages hold the same text.
	/// </summary>
	public const string InitializeMessage = "Please wait";
	public const string SongMessage = "Please wait";
	public const string BackMessage = "Please wait";


	[SerializeField] private CanvasGroup canvasGroup = default;
	[SerializeField] private EllipsisAnimator label = default;

	public void FadeOut(Action callback, string text = "")
	{
		canvasGroup.blocksRaycasts = true;
		canvasGroup.interactable = true;
		label.Text = text;
		StartCoroutine(FadeOutCoroutine(callback));
	}

	private IEnumerator FadeOutCoroutine(Action callback)
	{
		yield return new WaitForSeconds(0.1f);
		GetComponent<Animator>().Play("FadeOut");
		// The callback is timed by this fixed 1.5 seconds rather than by the clip's own length.
		yield return new WaitForSeconds(1.5f);

		callback();

	}

	public void FadeIn()
	{
		canvasGroup.blocksRaycasts = false;
		canvasGroup.interactable = false;

		// Input is released before this check, so even a skipped fade-in leaves the overlay
		// click-through.
		var stateInfo = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
		if (stateInfo.IsName("Empty") || stateInfo.IsName("FadeIn"))
		{
			return;
		}

		StartCoroutine(FadeInCoroutine());

	}

	private IEnumerator FadeInCoroutine()
	{
		yield return new WaitForSeconds(0.1f);

		var animator = GetComponent<Animator>();

		animator.Play("FadeIn");

		yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);

	}

}
