/*
 * Toggles an entrance marker image between fully transparent and opaque white on click; IsActive
 * reports the opaque state, and Start clears it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Entrance : MonoBehaviour
{
    void Start()
    {
        Reset();
    }

    public void OnClick()
    {
        // Any colour other than opaque white, including the transparent start, becomes opaque.
        if (gameObject.GetComponent<Image>().color == new Color(1f, 1f, 1f, 1f))
        {
            gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            return;
        }
        gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
    }

    public bool IsActive()
    {
        return gameObject.GetComponent<Image>().color == new Color(1f, 1f, 1f, 1f);
    }

    public void Reset()
    {
        gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
    }

}
