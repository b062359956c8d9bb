/*
 * Runs a titled popup with confirm and cancel callbacks that opens and closes through an Animator.
 * Show sets the texts and callbacks and plays Open. Hide drops both callbacks and starts the Close
 * crossfade, and the object is switched off only when the animation calls OnAnimationClosed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
	public class ConfirmationPopup : MonoBehaviour
	{
		private Action cancel;

		private Action confirm;

		[SerializeField] private Text contentLabel;

		[SerializeField] private Text titleLabel;

		private bool isHiding;

		public void Cancel()
		{
			if (cancel != null) cancel();
		}

		public void Confirm()
		{
			if (confirm != null) confirm();
		}

		public void Hide()
		{
			confirm = null;
			cancel = null;
			OnClosePanel();
		}

		public void Show(string title, string content, Action confirm, Action cancel)
		{
			titleLabel.text = title;
			contentLabel.text = content;
			this.confirm = confirm;
			this.cancel = cancel;
			// A close still animating is dropped, so its end does not hide this popup.
			isHiding = false;
			gameObject.SetActive(true);
			AudioManager.PlaySFX(Sounds.WindowOpen);
			GetComponent<Animator>().Play("Open");
		}
		
		public void OnClosePanel()
		{
			// The isHiding flag stops repeated close requests from replaying the sound and the
			// crossfade.
			if (isHiding == false)
			{
				isHiding = true;
				AudioManager.PlaySFX(Sounds.WindowClose);
				GetComponent<Animator>().CrossFade("Close", 0.1f);
			}
		}
		
		public bool IsHiding
		{
			get
			{
				return isHiding;
			}
		}
		
		public void OnAnimationClosed()
		{
			if (isHiding)
			{
				gameObject.SetActive(false);
				isHiding = false;
			}
		}
		
		public void OnAnimationOpened()
		{
			
		}
	}
}
