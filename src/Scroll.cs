/*
 * Stacks itemCount copies of a prefab as rows inside this object's RectTransform. Each row is
 * scaled to the viewport's width while keeping the prefab's aspect ratio, the viewport's height is
 * resized to hold all rows, and rows are then placed top to bottom by writing their offsets.
 */
using UnityEngine;

public class Scroll : MonoBehaviour
{
    public void RowScroll(int itemCount, GameObject itemPrefab)
    {
        RectTransform itemRectTransform = itemPrefab.GetComponent<RectTransform>();
        RectTransform viewPortRectTransform = gameObject.GetComponent<RectTransform>();

        float itemWidth = viewPortRectTransform.rect.width;
        // For a 400-wide viewport and a 200 by 50 prefab, factor is 2, so each row becomes 100
        // high.
        float factor = itemWidth / itemRectTransform.rect.width;

        //item height
        float newItemHeight = itemRectTransform.rect.height * factor;

        float viewPortHeight = newItemHeight * itemCount;

        // Offsets are set symmetrically about the anchors; with both vertical anchors at one point
        // the viewport becomes exactly viewPortHeight tall.
        viewPortRectTransform.offsetMin = new Vector2(viewPortRectTransform.offsetMin.x, -viewPortHeight / 2);
        viewPortRectTransform.offsetMax = new Vector2(viewPortRectTransform.offsetMax.x, viewPortHeight / 2);

        for (int i = 0; i < itemCount; i++)
        {
            GameObject item = Instantiate(itemPrefab);
            item.name = i.ToString();
            item.transform.parent = gameObject.transform;

            RectTransform rectTransformRowObject = item.GetComponent<RectTransform>();

            //item's left
            float itemLeft = -viewPortRectTransform.rect.width/2;
            //item's top
            float itemTop = viewPortRectTransform.rect.height/2 - (newItemHeight * i);

            // Row i's bottom edge is one row height below its top, which lies i row heights under
            // the viewport's top.
            rectTransformRowObject.offsetMin = new Vector2(itemLeft, itemTop - newItemHeight);

            // offsetMax is derived from the offsetMin just written, so the row spans itemWidth
            // across and newItemHeight up.
            itemLeft = rectTransformRowObject.offsetMin.x + itemWidth;
            itemTop = rectTransformRowObject.offsetMin.y + newItemHeight;

            rectTransformRowObject.offsetMax = new Vector2(itemLeft, itemTop);
        }
    }
}
