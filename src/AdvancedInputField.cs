/*
 * Wraps an InputField. GetValidText runs the checks, throws an ArgumentException naming the object
 * if any check fails, and otherwise returns the formattingText result, which by default is the raw
 * text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class AdvancedInputField : AdvancedInput
{
    public InputField input => this.GetComponent<InputField>();

    public delegate string FormattedText();
    public FormattedText formattingText;

    // This may be useful when it is necessary for the forat of inputs to be applied
    private void Awake()
    {
        // Only installs the default when no formatter was set before Awake.
        if(formattingText == null)
            formattingText = () => { return this.input.text; };
    }

    public string GetValidText
    {
        get
        {
            if(CheckValidities() == false) throw new ArgumentException(name + " shoud not be empty");
            return this.formattingText();
        }
    }
}
