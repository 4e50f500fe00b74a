using System;
using System.Linq;
using UnityEngine;


public class UIUsernameInputValidator : MonoBehaviour
{
    public UIUsernameInputValidator()
    {
    }

    void Start()
    {
        // Requires a UIInput on the same GameObject.
        GetComponent<UIInput>().validator = Validate;
    }

    private char Validate(string text, char ch)
    {
        // get last char
        char lastchar = text.Length > 0 ? text[text.Length - 1] : ' ';

        // check if it's "'" and add only if lastchar is not already "'", " " or begin of string
        if (ch == '\'' && lastchar != ' ' && lastchar != '\'' && !text.Contains("'"))
            return ch;

        // add only if it's not an empty space
        if (ch != ' ')
            return ch;

        // return empty char otherwise
        return '\u0000';
    }
}
