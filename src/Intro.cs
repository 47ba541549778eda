/*
 * Fades each image in introSequence in and out, one after another, and then loads the MainMenu
 * scene. A click or Space skips to the next image.
 */
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Intro : MonoBehaviour
{
    public GameObject[] introSequence;
    private float currentDeg;
    private int index=0;

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
        {
            SwapIntro();
        }

        // Alpha follows sin from 0 to 180 degrees, rising to 1 and back to 0. At 0.1 degrees per
        // frame, one image takes 1800 frames.
        currentDeg += 0.1f;
        float val = Mathf.Sin(Mathf.Deg2Rad * currentDeg);
        introSequence[index].GetComponent<Image>().color = new Color(1f, 1f, 1f, val);

        if (currentDeg >= 180)
        {
            SwapIntro();
        }
    }

    private void SwapIntro()
    {
        // The current image is made fully clear before moving on, so a skipped image does not stay
        // half visible.
        introSequence[index].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        currentDeg = 0;

        if (index >= introSequence.Length - 1)
        {
            SceneManager.LoadScene("MainMenu");
        }
        else
        {
            index++;
        }
    }
}
