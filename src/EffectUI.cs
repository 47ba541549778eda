/*
 * Animates an effect icon from its card to a larger spot at the side and back, and tracks which
 * grid cell it was dropped on. Select and Reset set flags that Update turns into one eased step
 * per frame, with MoveToSide taking priority. At the end of the outward move the icon sits under a
 * higher ancestor, becomes clickable, and starts latching onto Grid cells through trigger
 * contacts. OnDrag and OnRelease move it with the mouse and snap it to the latched spot, and
 * GetEffectPosition returns -1 until a cell has been touched.
 */
using UnityEngine;

public class EffectUI : MonoBehaviour
{
    public GameObject effectPrefab;
    private float maxScale = 4f;
    private float speed = 1f;
    private Vector3 targetPosition = new Vector3(800f, 50f, 0f);
    private float effectSpacing = 5f;

    private Vector3 originalPosition;
    private Vector3 originalLocalPosition;
    private Vector3 targetLocalPosition;
    private Transform originalParent;
    private float originalWorldScale;
    private float originalLocalScale;
    private float targetScale;
    private float currentDeg = 0f;
    private Vector3 toTargetVector;
    private bool moveTosideToggle = false;
    private bool resetToggle= false;
    private bool startLatch = false;
    private Vector3 latchPosition;
    private Vector3 toPosition;

    private int latchIndex = -1;
    private int effectType;

    // Start is called before the first frame update
    private void Start()
    {
        originalParent = transform.parent;
        originalLocalPosition = transform.localPosition;
        // Briefly moves under the great-great-grandparent, where MoveToSide animates, to record
        // the start position in that space, then restores the parent.
        transform.parent = transform.parent.parent.parent.parent;
        originalPosition = transform.localPosition;
        transform.parent = originalParent;

        // Offset from the start to the side target; the local position is multiplied by
        // effectSpacing (5) before being subtracted.
        toTargetVector = targetPosition - originalLocalPosition * effectSpacing;
        // Not clickable while it sits on the card.
        gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;

        // The prefab's name must be an integer string, otherwise int.Parse throws.
        effectType = int.Parse(effectPrefab.gameObject.name);
    }

    public int GetEffectType()
    {
        return effectType;
    }

    private void MoveToSide()
    {
        resetToggle = false;
        startLatch = false;
        gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
        // First step only: lift the icon out of the card onto the higher ancestor, keeping its
        // world placement, straighten it, and record its scale in both spaces.
        if (currentDeg == 0f)
        {
            originalLocalScale = transform.localScale.x;
            transform.parent = transform.parent.parent.parent.parent;
            toPosition = transform.localPosition;
            transform.rotation = Quaternion.identity;
            originalWorldScale = transform.localScale.x;
        }
        // Sine easing at 1 degree per frame over 90 frames: position goes from toPosition to
        // toPosition + toTargetVector, and scale goes from the recorded one to maxScale (4).
        if (currentDeg < 90f)
        {
            currentDeg += speed;
            float newPos = Mathf.Sin(Mathf.Deg2Rad * currentDeg);
            transform.localPosition = toPosition + newPos * toTargetVector;
            float newScale = originalWorldScale + newPos * (maxScale - originalWorldScale);
            transform.localScale = new Vector3(newScale, newScale, newScale);
        }

        // On arrival: stop moving, remember this world position as the default drop spot, and
        // allow latching.
        if(currentDeg== 90f)
        {
            moveTosideToggle = false;
            latchPosition = transform.position;
            startLatch = true;
        }
    }

    private void ResetPosition()
    {
        moveTosideToggle = false;
        startLatch = false;
        gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
        // Reset has already put the icon back under its original parent, so the recorded start
        // values are in that space.
        if (currentDeg == 90f)
        {
            targetLocalPosition = transform.localPosition;
            targetScale = transform.localScale.x;
        }
        if(currentDeg > 0f)
        {
            currentDeg -= speed;
            float newPos = Mathf.Sin(Mathf.Deg2Rad * currentDeg);
            // At 90 degrees this equals the recorded start; at 0 it equals the original local
            // position and scale on the card.
            transform.localPosition = originalLocalPosition + newPos * (targetLocalPosition - originalLocalPosition);
            float newScale = originalLocalScale + newPos * (targetScale - originalLocalScale);
            transform.localScale = new Vector3(newScale, newScale, newScale);
        }
        // Back on the card: restore the parent and rotation and stop the reset.
        if(currentDeg == 0f)
        {
            transform.parent = originalParent;
            transform.localRotation = Quaternion.identity;
            resetToggle = false;
        }
    }

    public void Select()
    {
        moveTosideToggle = true;
    }
    public void Reset()
    {
        resetToggle = true;
        // Reparents at once, keeping the world position, so the return animation works in the
        // card's local space.
        transform.parent = originalParent;
    }
    public void OnDrag()
    {
        transform.position = Input.mousePosition;
    }
    public void OnRelease()
    {
        // Snap to the last latched grid cell, or to the side spot if none was touched.
        if (latchIndex == -1)
        {
            transform.position = latchPosition;
        }
        transform.position = latchPosition;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only cells whose parent is named Grid count, and only after the icon has reached the
        // side; the cell name must parse as an integer index.
        if(other.transform.parent && other.transform.parent.name == "Grid" && startLatch)
        {
            latchIndex = int.Parse(other.name);
            latchPosition = other.transform.position;
        }
    }

    public int GetEffectPosition()
    {
        return latchIndex;
    }

    void Update()
    {
        if(moveTosideToggle)
        {
            MoveToSide();
            return;
        }
        if(resetToggle)
        {
            ResetPosition();
        }
    }
}
