/*
 * Drives a pop-up month grid that writes a chosen date as yyyy-MM-dd into a target text. Init
 * builds a fixed pool of 42 cells once and resets the shown month to today. Each navigation call
 * moves _dateTime and then calls CreateCalendar to relabel the cells and show or hide them. A
 * clicked cell reports its label back through OnDateItemClick, which builds the date from the year
 * and month last rendered. The flag field records whether the panel is open, so ShowCalendar works
 * as a toggle, and cacheDay keeps the selected day for highlighting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CalendarController : MonoBehaviour {
    public Text _target;
    public GameObject _calendarPanel;
    public Text _yearNumText;
    public Text _monthEnumText;
    private string _monthNumText;
    private string cacheDay;
    public GameObject _item;
    public Transform _body;
    /// <summary>
    /// Pool of grid cells, filled once by Init. CreateCalendar indexes it from 0 to 41, so it must
    /// hold all 42 cells before any navigation call.
    /// </summary>
    public List<GameObject> _dateItems = new List<GameObject>();
    /// <summary>
    /// Six rows of seven columns is enough for a 31-day month that starts in the last column (6 +
    /// 31 = 37 cells).
    /// </summary>
    private const int _totalDateNum = 42;
    private DateTime _dateTime;
    private bool initializeFlag = true;
    private bool flag = false;
    [Space]
    public GameObject YearPanel;
    public Text YearPanelYear;

    /// <summary>
    /// 初始化月份
    /// </summary>
    public void Init() {
        // The guard stops repeated Init calls from creating a second set of cells; later calls
        // only reset the date and relabel.
        if(initializeFlag) {
            _dateItems.Clear();
            for(int i = 0; i < _totalDateNum; i++) {
                GameObject item = GameObject.Instantiate(_item, _body);
                item.name = "Item" + (i + 1);
                item.transform.localScale = Vector3.one;
                item.transform.localRotation = Quaternion.identity;
                item.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                item.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                // Cell i sits in column i % 7 and row i / 7, counted down from the top. Each
                // anchor box is one seventh wide and one sixth tall; for i = 8 that is anchors
                // (1/7, 4/6) to (2/7, 5/6). The zero offsets make each cell fill its anchor box
                // exactly.
                item.GetComponent<RectTransform>().anchorMin = new Vector2(i % 7 / 7f, 1 - i / 7 % 6 / 6f - 1f / 6f);
                item.GetComponent<RectTransform>().anchorMax = new Vector2(i % 7 / 7f + 1f / 7, 1 - i / 7 % 6 / 6f);
                _dateItems.Add(item);
            }
            this.initializeFlag = false;
        }
        _dateTime = System.DateTime.Now;
        this.cacheDay = _dateTime.Day.ToString();
        _target.text = _dateTime.Year.ToString("D4") + "-" + _dateTime.Month.ToString("D2") + "-" + _dateTime.Day.ToString("D2");
        CreateCalendar();
        _calendarPanel.SetActive(false);
    }

    /// <summary>
    /// 创建日历
    /// </summary>
    private void CreateCalendar() {
        // Subtracting Day - 1 gives the first of the shown month and keeps the time of day.
        DateTime firstDay = _dateTime.AddDays(-(_dateTime.Day - 1));
        // Column 0 is Sunday, so a month that starts on Wednesday leaves cells 0 to 2 hidden and
        // labels cell 3 as 1.
        int firstDayIndex = GetDays(firstDay.DayOfWeek);
        int index = 0;
        for(int i = 0; i < _totalDateNum; i++) {
            Text label = _dateItems[i].GetComponentInChildren<Text>();
            _dateItems[i].SetActive(false);
            if(i >= firstDayIndex) {
                // Cells after the month's last day stay hidden, because adding another day rolls
                // the date into the next month.
                if(firstDay.AddDays(index).Month == firstDay.Month) {
                    _dateItems[i].SetActive(true);
                    label.text = (index + 1).ToString();
                    index++;
                }
            }
        }
        _yearNumText.text = _dateTime.Year.ToString("D4");
        this.YearPanelYear.text = _dateTime.Year.ToString("D4");
        _monthEnumText.text = ((MonthText)_dateTime.Month).ToString();
        // Kept for OnDateItemClick, which reads the month from here rather than from _dateTime.
        _monthNumText = _dateTime.Month.ToString("D2");
    }

    private int GetDays(DayOfWeek day) {
        switch(day) {
            case DayOfWeek.Monday:
                return 1;
            case DayOfWeek.Tuesday:
                return 2;
            case DayOfWeek.Wednesday:
                return 3;
            case DayOfWeek.Thursday:
                return 4;
            case DayOfWeek.Friday:
                return 5;
            case DayOfWeek.Saturday:
                return 6;
            case DayOfWeek.Sunday:
                return 0;
        }
        return 0;
    }

    public void YearPrev() {
        _dateTime = _dateTime.AddYears(-1);
        CreateCalendar();
    }
    public void YearNext() {
        _dateTime = _dateTime.AddYears(1);
        CreateCalendar();
    }
    public void MonthPrev() {
        _dateTime = _dateTime.AddMonths(-1);
        CreateCalendar();
    }
    public void MonthNext() {
        _dateTime = _dateTime.AddMonths(1);
        CreateCalendar();
    }
    public void ShowYearPanel() {
        YearPanel.SetActive(true);
    }
    /// <summary>
    /// Opening the panel colours every cell whose label equals cacheDay light blue and resets the
    /// rest to white; the next call closes the panel.
    /// </summary>
    public void ShowCalendar() {
        if(!flag) {
            _calendarPanel.SetActive(true);
            foreach(var obj in _dateItems) {
                if(obj.GetComponentInChildren<Text>().text == cacheDay) {
                    obj.GetComponentInChildren<Image>().color = new Color(208f / 255f, 226f / 255f, 249f / 255f);
                } else {
                    obj.GetComponentInChildren<Image>().color = Color.white;
                }
            }
        } else {
            _calendarPanel.SetActive(false);
        }
        flag = !flag;
    }
    public void SetMonth(int m) {
        // Clamps the day so the new date exists: the 31st moved to February 2023 becomes the 28th.
        int day = Mathf.Min(_dateTime.Day, DateTime.DaysInMonth(this._dateTime.Year, m));
        _dateTime = new DateTime(this._dateTime.Year, m, day);
        CreateCalendar();
        YearPanel.SetActive(false);
    }

    private enum MonthText {
        January = 1, February = 2, March = 3, April = 4, May = 5, June = 6, July = 7, August = 8, September = 9, October = 10, November = 11, December = 12
    }

    public void OnDateItemClick(string day) {
        // int.Parse throws if the label is not a number. The year is taken from the displayed year
        // text.
        _target.text = _yearNumText.text + "-" + this._monthNumText + "-" + int.Parse(day).ToString("D2");
        this.cacheDay = day;
        _calendarPanel.SetActive(false);
        // Reset so the next ShowCalendar call opens the panel rather than closing it.
        flag = false;
    }
}
