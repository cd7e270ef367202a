/*
 * Forwards a date cell click, with its label text, to the CalendarController three parents up.
 */
using UnityEngine;
using UnityEngine.UI;

public class CalendarDateItem : MonoBehaviour {
    public void OnDateItemClick() {
        transform.parent.parent.parent.GetComponent<CalendarController>().OnDateItemClick(gameObject.GetComponentInChildren<Text>().text);
    }
}
