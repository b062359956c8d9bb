/*
 * Pooled toggle button for one song language. Setup fills the label, parents the button, draws its
 * state and adds a click listener that switches between SELECTED and UNSELECT, redraws, then
 * reports the language and the new state through the callback. ChangeButtonState sets a state from
 * outside without calling that callback. ClearButton strips the listeners before the object goes
 * back to the pool.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LanguageButton : MonoBehaviour
{
	[SerializeField]
	private Image LanguageSelected = default;

	[SerializeField]
	private Text LanguageNameText = default;

	public ButtonStateType ButtonState;

	public string SongLanguage;

	public enum ButtonStateType
	{
		SELECTED,
		UNSELECT,
		FORCED_SELECTED


	}


	public void Setup(string languageName, ButtonStateType buttonState, Action<string, ButtonStateType> onSelected, Transform parent)
	{
		ButtonState = buttonState;
		SongLanguage = languageName;
		LanguageNameText.text = SongLanguage;
		// Passing false keeps the button's local position, rotation and scale instead of
		// preserving its world placement under the new parent.
		transform.SetParent(parent, false);

		UpdateGraphicsForState();

		// Each Setup call adds one more listener, so a reused pooled button depends on ClearButton
		// having removed the earlier ones. A FORCED_SELECTED button becomes SELECTED on its first
		// click.
		GetComponent<Button>().onClick.AddListener(() =>
		{
			if (ButtonState == ButtonStateType.SELECTED)
			{
				ButtonState = ButtonStateType.UNSELECT;
			}
			else
			{
				ButtonState = ButtonStateType.SELECTED;
			}

			UpdateGraphicsForState();

			if (onSelected != null)
			{
				onSelected(SongLanguage, ButtonState);
			}
		});
	}

	private void RemoveListener()
	{
		GetComponent<Button>().onClick.RemoveAllListeners();
	}

	public void ChangeButtonState(ButtonStateType newState)
	{
		ButtonState = newState;
		UpdateGraphicsForState();
	}

	private void UpdateGraphicsForState()
	{
		var languageSelectedColor = LanguageSelected.color;

		if (ButtonState == ButtonStateType.SELECTED)
		{
			languageSelectedColor.a = 1;
		}
		else if (ButtonState == ButtonStateType.FORCED_SELECTED)
		{
			// Forced selection shows the marker dimmed to alpha 60/255, about 0.24. UNSELECT
			// leaves the alpha unchanged, and the marker is simply hidden below.
			languageSelectedColor.a = 60f / 255;
		}
		LanguageSelected.color = languageSelectedColor;

		LanguageSelected.gameObject.SetActive(ButtonState == ButtonStateType.SELECTED || ButtonState == ButtonStateType.FORCED_SELECTED);
	}

	public void ClearButton()
	{
		RemoveListener();
		PoolManager.instance.Recycle(PoolManager.PoolType.LANGUAGE_BUTTON, this.gameObject);
	}
}
