/*
 * Input field that adds double-click word selection and triple-click select-all, and lets Escape
 * skip the base field's per-frame update handling.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CustomInputField : UnityEngine.UI.InputField
{
	public override void OnPointerClick(PointerEventData eventData)
	{
		if (text.Length > 0)
		{
			if (eventData.clickCount == 2)
			{
				if (inputType == InputType.Password)
				{
					//cant predict password... but selecting all seems reasonable
					SelectAll();
					UpdateLabel();
					return;
				}
				SelectWordAtPosition(caretPosition);
				UpdateLabel();
			}

			else if (eventData.clickCount >= 3)
			{
				SelectAll();
				UpdateLabel();
			}
		}
	}
	void SelectWordAtPosition(int caretpos)
	{
		// Clamps the caret to the last character and appends a space so the last word has an end.
		// For "hello world" with the caret at 7, the selection runs from 6 to 11, which is
		// "world".
		int pos = Mathf.Min(caretpos, text.Length - 1);
		string tempBuffer = text.Insert(text.Length, " ");

		int endWord = tempBuffer.Substring(pos).IndexOf(' ') + pos;
		int startWord = tempBuffer.Substring(0, pos).LastIndexOf(' ') + 1;

		selectionAnchorPosition = startWord;
		selectionFocusPosition = endWord;
	}

	public override void OnUpdateSelected(BaseEventData eventData)
	{
		//hotfix: interupt editing mode to be able to use hotkeys during editing
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			eventData.Use();
			return;
		}
		base.OnUpdateSelected(eventData);
	}
}
