/*
 * Keeps this bar's right edge clear of the log-mode button, recomputed every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class loginBarWidth : MonoBehaviour
{
    [SerializeField]
    private RectTransform LogmodeButton;
    private RectTransform rt;
    void Start()
    {
        rt = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        // A button 120 wide gives offsetMax.x = -120.
        rt.offsetMax = new Vector2(-LogmodeButton.rect.width, 0);
    }
}
