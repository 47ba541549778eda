/*
 * An effect object placed in a room. It straightens its rotation at the end of its first frame,
 * removes itself when Player 2 walks into it after the room is placed, and reports its type to the
 * champion UI. The type is the first character of the object name, parsed as a number.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//effect types
/*
 * 0 energy gain
 * 1 heal
 * 2 player speed debuff
 * 3 trap
 * 4 spike ball
 * 5 gold
 */
public class Effects : MonoBehaviour
{
    public short energyReduction;
    private bool roomIsPlaced = false;

    private void Start()
    {
        ResetRotation();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Contacts are ignored until RoomPlaced has been called.
        if (!roomIsPlaced)
            return;
        if (other.name != "Player 2")
            return;
        if (other.tag == "room")
            return;
        Debug.Log("collided with " + other.name + ", destorying now");
        Destroy(gameObject);
    }
    
    public void AddEffectUI()
    {

        MasterGameManager manager = GameObject.Find("MasterGameManager").GetComponent<MasterGameManager>();

        // Only the non-DM side sends the effect, and only during the player's turn; the first name
        // character must be a digit or short.Parse throws.
        if (manager.IsDM())
            return;

        if (!manager.GetIsPlayerTurn())
            return;

        GameObject.Find("Champion UI").GetComponent<HeroUI>().AddEffectServerRpc(short.Parse(gameObject.name[0].ToString()));
    }

    public void RoomPlaced()
    {
        roomIsPlaced = true;
    }

    public void ResetRotation()
    {
        StartCoroutine(LateResetRotation());
    }

    private IEnumerator LateResetRotation()
    {
        // Because it waits for the end of the frame, this rotation overrides any set earlier in
        // the same frame.
        yield return new WaitForEndOfFrame();
        transform.rotation = Quaternion.identity;
    }

}
