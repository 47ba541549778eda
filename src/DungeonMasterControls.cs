/*
 * Lets the dungeon master zoom the orthographic main camera with the scroll wheel, clamped between
 * 0.5 and 6.5, and pan it by dragging with the right mouse button.
 */
using UnityEngine;
using Unity.Netcode;

public class DungeonMasterControls : NetworkBehaviour
{
    private float orthographicSizeMax = 6.5f;
    private float orthographicSizeMin = 0.5f;
    private float panSpeed =10f;

    private GameObject cam;

    void Start()
    {
        cam = GameObject.FindWithTag("MainCamera").gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetAxis("Mouse ScrollWheel") != 0f)
        {
            // Scrolling up shrinks the size, which zooms in.
            cam.GetComponent<Camera>().orthographicSize -= Input.GetAxis("Mouse ScrollWheel");
            if (cam.GetComponent<Camera>().orthographicSize < orthographicSizeMin)
            {
                cam.GetComponent<Camera>().orthographicSize = orthographicSizeMin;
            }
            else if (cam.GetComponent<Camera>().orthographicSize > orthographicSizeMax)
            {
                cam.GetComponent<Camera>().orthographicSize = orthographicSizeMax;
            }
        }

        if(Input.GetMouseButton(1))
        {
            Vector3 move = new Vector3();
            // Pan distance scales with orthographic size, so a drag covers the same screen
            // distance at any zoom; for example, size 5, mouse delta 0.1 and a 0.016 s frame move
            // the camera 0.08 units.
            move.x = Input.GetAxis("Mouse X") * panSpeed * cam.GetComponent<Camera>().orthographicSize * Time.deltaTime;
            move.y = Input.GetAxis("Mouse Y") * panSpeed * cam.GetComponent<Camera>().orthographicSize * Time.deltaTime;
            // Moving opposite to the mouse makes the view follow the drag.
            cam.transform.Translate(-move);
        }
    }
}
