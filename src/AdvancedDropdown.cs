/*
 * Wraps a Dropdown whose value is read through GetValidValue, which throws when any registered
 * check fails and otherwise returns formattedValue, by default the selected index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Dropdown))]
public class AdvancedDropdown : AdvancedInput
{
    public Dropdown input => this.GetComponent<Dropdown>();

    public delegate int FormattedValue();
    public FormattedValue formattedValue;

    private void Awake()
    {
        // A formatter assigned before Awake is kept; only a missing one gets the default.
        if(formattedValue == null)
            formattedValue = () => { return this.input.value; };
    }

    public List<Dropdown.OptionData> options => input.options;

    public int GetValidValue
    {
        get
        {
            if (CheckValidities() == false) throw new Exception();
            return this.formattedValue();
        }
    }
}
