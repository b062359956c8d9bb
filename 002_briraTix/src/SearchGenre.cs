/*
 * Drives a search InputField and its cancel button. OnInputChanged forwards the current text to
 * the onChangedInput callback when one is set. The cancel button is hidden at Start and clears the
 * field when clicked, and SetText fills the field from code and shows that button only for
 * non-empty text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SearchGenre : MonoBehaviour {

    //Actions
    public Action<string> onChangedInput = null;

    //Inputs
    [SerializeField] InputField searchInputField = null;
    [SerializeField] Button cancelSearchButton = null;

    private void Start()
    {
        cancelSearchButton.onClick.AddListener(CleanSearchInputField);
        cancelSearchButton.gameObject.SetActive(false);
    }

    void CleanSearchInputField()
    {
        searchInputField.text = "";
    }

    public void SetText(string currentText)
    {
        searchInputField.text = currentText;
        cancelSearchButton.gameObject.SetActive(!string.IsNullOrEmpty(currentText));
    }

    public void OnInputChanged()
    {
        if (onChangedInput != null)
        {
            onChangedInput(searchInputField.text);
        }
    }
}
