/*
 * Answers escape requests with an empty Escape, so handling one here does nothing.
 */
using UnityEngine;

public class PreventEscape : MonoBehaviour, EscapePossibleInterface
{

    public void Escape()
    {
    }
}
