/*
 * Keeps the panel at most 3:4 width to height, centred with side margins on wider screens, and
 * recalculates this every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelRatioManager : MonoBehaviour
{
    [SerializeField] private Vector2 MaxWidthHeight = new Vector2(3, 4);
    private RectTransform rt;
    void Start()
    {
        rt = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        var widthHeightRatio = MaxWidthHeight.y / MaxWidthHeight.x;
        // On a 1920×1080 screen, 0.5625 is below 1.333, so the width becomes 810 with margins of
        // (1920−810)/2 = 555 on each side; taller screens fill the whole width.
        if (((float)Screen.height / Screen.width) > widthHeightRatio)
        {
            rt.offsetMin = new Vector2(0, 0);
            rt.offsetMax = new Vector2(1, 1);
        }
        else
        {
            var targetWidth = Screen.height / widthHeightRatio;
            rt.offsetMin = new Vector2((Screen.width - targetWidth) / 2, 0);
            rt.offsetMax = new Vector2(-(Screen.width - targetWidth) / 2, 1);
        }
    }
}
