using UnityEngine;

public class blinkingText : MonoBehaviour
{
    private float currentDeg = 0f;

    // Update is called once per frame
    void Update()
    {
        currentDeg += 0.5f;
        // Alpha swings between 0 and 1 as a sine, so one full blink takes 720 frames at 0.5
        // degrees per frame.
        gameObject.GetComponent<TMPro.TextMeshProUGUI>().alpha = 0.5f + Mathf.Sin(Mathf.Deg2Rad * currentDeg) / 2;
    }
}
