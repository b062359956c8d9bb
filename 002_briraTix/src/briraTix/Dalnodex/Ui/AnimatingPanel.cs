/*
 * Runs a named legacy Animation clip when the panel opens or closes, and toggles the CanvasGroup's
 * interactable flag around it. A coroutine waits out the clip's length. After opening it enables
 * interaction; after closing it runs the base close, so the panel stays until the clip ends.
 */
using System.Collections;
using UnityEngine;
using System;

namespace briraTix.Dalnodex.Ui
{
    [RequireComponent(typeof(CanvasGroup))]
    [RequireComponent(typeof(Animation))]
    public class AnimatingPanel : BasePanel
    {
        /// <summary>
        /// Each name must match a state in AnimComponent, because PlayAnimation looks the clip up
        /// by this string.
        /// </summary>
        [SerializeField] string OpenAnimationNameString;
        [SerializeField] string CloseAnimationNameString;
        [SerializeField] Animation AnimComponent;
        [SerializeField] CanvasGroup CanvasGroupComponent;

        public override void Open()
        {
            base.Open();
            
            // With no open animation name, the panel is interactable at once.
            if (!string.IsNullOrEmpty(OpenAnimationNameString))
                PlayAnimation(OpenAnimationNameString, () =>
                {
                    CanvasGroupComponent.interactable = true;
                });
            else
                CanvasGroupComponent.interactable = true;
        }

        public override void Close()
        {
            // Interaction is blocked as soon as closing starts, so the panel cannot be used during
            // the close clip.
            CanvasGroupComponent.interactable = false;
            
            // With no close animation name, the panel closes at once.
            if (!string.IsNullOrEmpty(CloseAnimationNameString))
                PlayAnimation(CloseAnimationNameString, () =>
                {
                    base.Close();
                });
            else
                base.Close();
        }
        
        void PlayAnimation(string p_animationName, Action p_onCompleteAnimation = null)
		{
			AnimationClip animationClip = AnimComponent[p_animationName].clip;
			// Speed is forced back to 1 so the clip plays forward at normal rate and its length
			// matches the wait.
			AnimComponent[p_animationName].speed = 1;
			AnimComponent.Play(p_animationName);
			if(p_onCompleteAnimation != null)
				StartCoroutine(WaitAndCall(animationClip.length + 0.01f, p_onCompleteAnimation));
		}
        IEnumerator WaitAndCall(float p_waitTime, Action p_onWaitOver)
		{
			// Time.time is scaled time, so with timeScale at 0 the loop never ends and the
			// callback never runs.
			float EndTime = Time.time + p_waitTime;

			while (Time.time < EndTime)
			{ 
				yield return null;
			}
			
			p_onWaitOver.Invoke();
		}
    }
}
