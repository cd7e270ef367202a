/*
 * Sizes the dropdown's list rows from the content offset, and dims the label while the first
 * option is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropDownFitter : MonoBehaviour
{
    [SerializeField] private float maximumShowItem = 5;
    [SerializeField] private RectTransform Content;
    [SerializeField] private RectTransform item;
    [SerializeField] private Text Label;
    void Start()
    {
        // Row height is Content's y offset divided by maximumShowItem, so 250 / 5 gives 50.
        item.sizeDelta = new Vector2(0, Content.anchoredPosition.y / maximumShowItem);
        Content.sizeDelta = new Vector2(0, Content.anchoredPosition.y / maximumShowItem);
    }

    // Update is called once per frame
    void Update()
    {
        // Index 0 gets a half-transparent grey label; every other selection gets an opaque colour.
        if (this.GetComponent<Dropdown>().value == 0) Label.color = new Color(32f / 255, 32f / 255, 32f / 255, 0.5f);
        else Label.color = new Color(0.055f, 0.118f, 0.29f, 1);
    }
}
