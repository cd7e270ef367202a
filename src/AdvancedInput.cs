/*
 * Base for input wrappers that hold a list of validity checks.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class AdvancedInput : MonoBehaviour
{
    public delegate bool CheckValidity();
    public List<CheckValidity> checkList = new List<CheckValidity>();

    /// <summary>
    /// An empty list gives true; the loop stops at the first failing check, so later checks do not
    /// run.
    /// </summary>
    public bool CheckValidities()
    {
        foreach (var check in checkList)
        {
            if (!check()) return false;
        }
        return true;
    }
}
