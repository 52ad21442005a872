/*
 * Sets the EventSystem drag threshold to about 0.3 cm of physical screen distance by converting
 * centimetres to pixels through the screen dpi.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AutoDragSensitivity : MonoBehaviour
{
    const float inch = 2.54f;
    const float minDragCm = 0.3f;

    void Awake()
    {
        EventSystem eventSystem = this.GetComponent<EventSystem>();
        if (eventSystem != null)
        {
            // An unknown dpi of 0 falls back to 160: 160 × 0.3 / 2.54 ≈ 18.9, truncated to 18
            // pixels.
            float dpi = Screen.dpi > 0 ? Screen.dpi : 160;
            eventSystem.pixelDragThreshold = (int)(dpi * minDragCm / inch);
        }
    }
}
