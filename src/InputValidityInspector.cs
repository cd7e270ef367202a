/*
 * Checks a group of inputs together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AdvancedInputs = System.Collections.Generic.List<AdvancedInput>;

public class InputValidityInspector
{
    public AdvancedInputs advancedInputs = new AdvancedInputs();

    /// <summary>
    /// Runs every input's checks without stopping at the first failure, so each input can repaint
    /// itself; an empty list gives true.
    /// </summary>
    public bool CheckAllValidities()
    {
        var validity = true;
        foreach (var input in advancedInputs)
        {
            if (input.CheckValidities() == false) validity = false;
        }

        return validity;
    }
}
