/*
 * Moves the menu background in two sine-eased steps. First it slides up to the center, then it
 * waits for a click and slides further before the component removes itself.
 */
using UnityEngine;

public class MainMenuBackground : MonoBehaviour
{
    private float currentDeg;
    private int centerScreenPos = 1140;
    private int bottomScreenPos = 3233;
    private float speed = 0.1f;

    private bool startScroll;
    private bool secondHalf;

    private void Update()
    {
        if (!secondHalf)
        {
            if (Input.GetMouseButton(0))
            {
                // Holding the button speeds up the first slide, and the faster speed also carries
                // into the second slide.
                speed += 0.1f;
            }

            currentDeg += speed;
            float val = Mathf.Sin(Mathf.Deg2Rad * currentDeg);
            // sin from 0 to 90 degrees takes y from 0 to 1140, easing out as it arrives.
            transform.localPosition = new Vector2(0, centerScreenPos * val);

            if (currentDeg >= 90)
            {
                currentDeg = 0;
                secondHalf = true;
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                startScroll = true;
            }

            if (!startScroll)
            {
                return;
            }

            currentDeg += speed;
            float val = Mathf.Sin(Mathf.Deg2Rad * currentDeg);
            // The second slide starts from the center and adds up to 3233, ending at y 4373.
            transform.localPosition = new Vector2(0, centerScreenPos + bottomScreenPos * val);

            if (currentDeg < 90)
            {
                return;
            }

            // Only this component is destroyed, so the object stays where it stopped.
            Destroy(this);
        }
    }
}
