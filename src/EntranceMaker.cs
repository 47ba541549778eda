/*
 * Counts trigger contacts of a connection point to judge whether a room can be placed. A non-wall
 * point adds one for each touching entrance and subtracts one for each foreign wall, and it
 * destroys walls of its own room on contact. A wall point subtracts one for each touching
 * entrance. Exits undo the counts.
 */
using UnityEngine;

public class EntranceMaker : MonoBehaviour
{
    private int contactCount = 0;

    public bool isWall = false;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!isWall)
        {
            // Walls of the point's own room are destroyed instead of counted.
            if(SameParent(other) && other.tag == "walls")
            {
                Destroy(other.gameObject);
                return;
            }

            if (other.gameObject.tag == "entrance")
            {
                contactCount++;
                return;
            }

            if (other.gameObject.tag == "walls")
            {
                contactCount--;
                return;
            }
        }
        else
        {
            if (other.gameObject.tag == "entrance")
            {
                contactCount--;
                return;
            }
        }

    }

    void OnTriggerExit2D(Collider2D other)
    {
        // Same-room walls are removed on enter rather than counted, so their exits are not counted.
        if (!isWall && !(SameParent(other) && other.tag == "walls"))
        {
            if (other.gameObject.tag == "entrance")
            {
                contactCount--;
                return;
            }

            if (other.gameObject.tag == "walls")
            {
                contactCount++;
                return;
            }
        }
        else
        {
            if (other.gameObject.tag == "entrance")
            {
                contactCount++;
                return;
            }
        }
    }

    public bool IsValid()
    {
        // Valid while the negative contacts do not outweigh the positive ones; for example, a
        // non-wall point on a foreign wall gives -1 and fails.
        return contactCount >= 0;
    }

    public bool IsAttatchedToEntrance()
    {
        // Exactly one entrance is touching, with no wall offsetting it.
        return contactCount == 1;
    }

    private bool SameParent(Collider2D other)
    {
        // Same room means both share a grandparent transform; the other collider needs a
        // grandparent for this to hold.
        return other.transform.parent && other.transform.parent.parent && other.transform.parent.parent == gameObject.transform.parent.parent;
    }
}
