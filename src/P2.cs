/*
 * Drives a networked hero piece that moves half a unit per step. During the player turn, the
 * owning client sends held WASD keys to the server. The server checks the cooldown, remaining
 * moves, energy and a raycast for blockers. It then tells every client the new position and move
 * count, and charges 5 energy. Status effects picked up from trigger tiles go through server RPCs
 * that fan out to client RPCs, so each copy updates its own stacks, energy and max energy. EndTurn
 * must be called at each turn change to open or close movement and refill moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Unity.Netcode;
using TMPro;

public class P2 : NetworkBehaviour
{
    public int maxEnergy = 100;
    public int energy = 100;

    /// <summary>
    /// Energy lost per bleed stack at the start of each movable turn in EndTurn.
    /// </summary>
    private int bleedAmount = 5;
    /// <summary>
    /// Max energy lost per poison stack; see PoisionClientRpc.
    /// </summary>
    private int poisonAmount = 10;
    private int bleedStacks;
    private int poisonStacks;
    /// <summary>
    /// Starts false, so Move rejects every step until EndTurn or the end of MoveCooldown sets it.
    /// </summary>
    private bool canMove;
    private float moveCD = 0.5f;

    private Animator anim;
    private Camera cam;

    public int defaultMoveableAmoung = 3;

    /// <summary>
    /// Layers in this mask are ignored by the blocking raycast in Move, because the ray is cast
    /// against the inverse of the mask.
    /// </summary>
    public LayerMask excludeMask;

    /// <summary>
    /// Counts the room triggers the hero currently overlaps; zero means it is outside every room.
    /// </summary>
    private int winCondition = 0;

    private int currentMoveAmount;
    
    private int defaultMaxEnergy;

    private HeroUI heroUI;

    public GameObject waitingScreen;

    private MasterGameManager masterManager;
    
    // Start is called before the first frame update
    void Start()
    {
        masterManager = GameObject.Find("MasterGameManager").GetComponent<MasterGameManager>();
        // Captured once so poison can recompute max energy from the starting value instead of
        // compounding reductions.
        defaultMaxEnergy = maxEnergy;
        anim = gameObject.GetComponent<Animator>();

        heroUI = GameObject.Find("Champion UI").GetComponent<HeroUI>();
        heroUI.SetEnergy(energy,maxEnergy);
        ShowMoveCount();
    }

    void Update()
    {
        if(!IsOwner) return;

        if (!masterManager.GetIsPlayerTurn())
        {
            return;
        }

        // A request goes out every frame a key is held, and the server's cooldown limits how many
        // steps actually happen. W takes priority over A, S and D when several are held.
        if(Input.GetKey(KeyCode.W))
        {
            RequestMoveServerRpc(Vector2.up);
        }
        else if(Input.GetKey(KeyCode.A))
        {
            RequestMoveServerRpc(Vector2.left);
        }
        else if(Input.GetKey(KeyCode.S))
        {
            RequestMoveServerRpc(Vector2.down);
        }
        else if(Input.GetKey(KeyCode.D))
        {
            RequestMoveServerRpc(Vector2.right);
        }
    }
    [ServerRpc(RequireOwnership = false)]
    private void RequestMoveServerRpc(Vector2 direction)
    {
        // Only the server can actually evaluate mechanics
        if (direction != Vector2.up && direction != Vector2.down &&
            direction != Vector2.left && direction != Vector2.right)
        {
            return;
        }
        Move(direction);
    }

    [ClientRpc]
    private void MoveClientRpc(Vector2 newPosition, short moveCount)
    {
        currentMoveAmount = moveCount;
        ShowMoveCount();
        // Direction is recovered from the old and new positions for the animator. For example,
        // (1,1) to (1,1.5) gives (0,0.5), which normalizes to up and sets direction 2. A zero step
        // matches no branch and leaves the animator value unchanged.
        Vector2 direction = newPosition - (Vector2) transform.position;
        direction = direction.normalized;
        transform.position = newPosition;

        if(direction == Vector2.down)
        {
            anim.SetInteger("direction",0);
        }
        else if(direction == Vector2.right)
        {
            anim.SetInteger("direction",1);
        }
        else if(direction == Vector2.up)
        {
            anim.SetInteger("direction",2);
        }
        else if(direction == Vector2.left)
        {
            anim.SetInteger("direction",3);
        }
        heroUI.SetEnergy(energy,maxEnergy);
    }

    void Move(Vector2 direction)
    {
        // These checks run on the server's copy: the cooldown or turn gate, the remaining moves,
        // and the 5 energy that one step costs.
        if (!canMove) return;
        if (currentMoveAmount <= 0) return;
        if (energy < 5) return;

        // Casts half a unit, the length of one step, so only a blocker in the next cell stops the
        // move.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, direction, 0.5f, ~excludeMask);

        if (hit.collider != null)
            return;

        StartCoroutine(MoveCooldown());

        Debug.DrawRay(transform.position, direction * 0.5f, Color.green, 0.5f);

        currentMoveAmount--;
        ReduceEnergyClientRpc(5);

        // Checked before the step, so the win fires when a move starts from outside every room.
        if(winCondition == 0)
        {
            HeroWinClientRpc();
        }
            
        // Each step is half a unit; for example, moving up from (2,3) lands on (2,3.5).
        MoveClientRpc((Vector2) transform.position + new Vector2(direction.x / 2.0f, direction.y / 2.0f), (short) currentMoveAmount);
        
    }

    void ShowMoveCount()
    {
        GameObject.Find("move count").gameObject.GetComponent<TextMeshProUGUI>().SetText("Move: " + currentMoveAmount.ToString());
    }
    
    [ClientRpc]
    private void HeroWinClientRpc()
    {
        Debug.Log("Hero Wins");
    }
    
    void OnTriggerEnter2D(Collider2D other)
    {
        // Room counting runs on every instance with no DM or turn check, so each copy tracks
        // overlap itself.
        if(other.tag == "room")
        {
            winCondition++;
        }
        if(masterManager.IsDM())return;
        if(!masterManager.GetIsPlayerTurn())return;
        
        if(other.tag == "bleed")
        {
            other.GetComponent<Effects>().AddEffectUI();
            BleedServerRpc(1);
        }
        else if(other.tag == "poison")
        {
            other.GetComponent<Effects>().AddEffectUI();
            PoisionServerRpc(1);
        }
        else if(other.tag == "sleep")
        {
            other.GetComponent<Effects>().AddEffectUI();
            SleepServerRpc();
        }else if(other.tag == "mobs")
        {
            ReduceEnergyServerRpc(other.GetComponent<Effects>().energyReduction);
            masterManager.SpawnItemCard(other.transform.position);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if(other.tag == "room")
        {
            winCondition--;
        }
    }

    IEnumerator MoveCooldown() 
    {
        canMove = false;

        yield return new WaitForSeconds(moveCD);

        canMove = true;
    }

    [ServerRpc(RequireOwnership = false)]
    public void ReduceEnergyServerRpc(short reduceEnergyAmount)
    {
        ReduceEnergyClientRpc(reduceEnergyAmount);
    }

    [ClientRpc]
    private void ReduceEnergyClientRpc(short reduceEnergyAmount)
    {
        // A negative amount restores energy, capped at maxEnergy: 98 minus -5 gives 103, which is
        // clamped to 100.
        energy -= reduceEnergyAmount;
        if(maxEnergy < energy)
        {
            energy = maxEnergy;
        }
        heroUI.SetEnergy(energy,maxEnergy);
        if(energy < 1)
        {
            Debug.Log("You Lose !!!");
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void SleepServerRpc()
    {
        SleepClientRpc();
    }

    [ClientRpc]
    private void SleepClientRpc()
    {
        // Zero moves stops this hero's stepping until the next EndTurn refill.
        currentMoveAmount = 0;
    }

    public int GetEnergy()
    {
        return energy;
    }

    public void EndTurn()
    {
        canMove = masterManager.GetIsPlayerTurn();
        waitingScreen.SetActive(!canMove);
        if(masterManager.IsDM())
        {
            // On the DM's instance the gate is inverted, so it can move only outside the player
            // turn.
            canMove = !masterManager.GetIsPlayerTurn();
        }
        if(canMove)
        {
            currentMoveAmount = defaultMoveableAmoung;
            // Bleed is applied without a clamp or the loss check; for example, 3 stacks remove 15
            // energy.
            energy -= bleedStacks * bleedAmount;
            heroUI.DeductEffectServerRpc(2);
            heroUI.SetEnergy(energy,maxEnergy);
        }
        else
        {
            currentMoveAmount = 0;
        }
        
        if(!masterManager.IsDM())ShowMoveCount();
    }

    #region Status

    [ServerRpc(RequireOwnership = false)]
    public void BleedServerRpc(short amount)
    {
        BleedClientRpc(amount);
    }

    [ClientRpc]
    private void BleedClientRpc(short amount)
    {
        // Negative amounts remove stacks, with the count floored at zero.
        bleedStacks = Mathf.Max(0, bleedStacks + amount);
        heroUI.SetEnergy(energy,maxEnergy);
    }

    [ServerRpc(RequireOwnership = false)]
    public void PoisionServerRpc(short amount)
    {
        PoisionClientRpc(amount);
    }

    [ClientRpc]
    private void PoisionClientRpc(short amount)
    {
        poisonStacks = Mathf.Max(0, poisonStacks + amount);

        // Recomputed from the starting max: 100 with 2 stacks gives 80, and any energy above 80 is
        // cut down to it.
        maxEnergy = defaultMaxEnergy - (poisonAmount * poisonStacks);

        if(maxEnergy < energy)
        {
            energy = maxEnergy;
        }
        heroUI.SetEnergy(energy,maxEnergy);
    }
    #endregion 
}
