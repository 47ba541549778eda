/*
 * Represents a hand card. On start it keeps one randomly chosen room layout and destroys the rest,
 * rolls an entrance count and shows its decay. Pointer events mark the card as selected. While it
 * is selected, each frame it reports to the parent CardDeckController, eases itself back to centre
 * and grows, while the deck pushes its neighbours aside through Move. Clicking a Tiles card during
 * the player's turn opens the room builder, and CancleSelect reverses that. DecayCard counts down
 * and asks the deck to remove the card at zero.
 */
using UnityEngine;

public class Card : MonoBehaviour
{
    /// <summary>
    /// currentDeg is the sway angle: 180 puts the card at its base x, while 90 and 270 give the
    /// extremes of plus or minus maxPosition (200).
    /// </summary>
    private float scaleSpeed = 1.5f, maxScale = 0.5f, currentDeg = 180f, maxPosition = 200f;
    private float moveSpeed = 1.5f;
    /// <summary>
    /// Turns left before removal; starting at 3, the third DecayCard call removes the card.
    /// </summary>
    private int decay = 3;
    private bool isSelected = false;
    private float currentScaleDeg, originalScale, originalPosition;
    public GameObject[] roomLayout;
    private GameObject currentRoom;
    private int roomNumber;
    private int entranceCount;
    [SerializeField]
    AudioSource cardShuffle;

    void Start()
    {
        originalScale = transform.localScale.x;
        originalPosition = transform.localPosition.x;

        foreach (GameObject room in roomLayout)
        {
            room.SetActive(false);
        }
        // Integer Random.Range excludes the maximum, so any valid index of roomLayout can be
        // picked.
        roomNumber = Random.Range(0, roomLayout.Length);
        currentRoom = roomLayout[roomNumber];
        currentRoom.SetActive(true);

        // The integer range excludes its maximum, so the count is 2 or 3.
        entranceCount = Random.Range(2, 4);
        transform.Find("entrance count").GetComponent<TMPro.TextMeshProUGUI>().SetText(entranceCount.ToString());

        // Only the chosen layout is active here, so this destroys every other layout, and the
        // array is dropped afterwards.
        foreach (GameObject room in roomLayout)
        {
            if (!room.activeSelf)
            {
                Destroy(room);
            }
        }
        roomLayout = null;
        UpdateDecay();
    }

    private void UpdateDecay()
    {
        transform.Find("Decay").GetComponent<TMPro.TextMeshProUGUI>().SetText(decay.ToString());
    }

    public void SetPosition(Vector3 newPos)
    {
        transform.localPosition = newPos;
        // The base x used by Move and ResetPosition follows the new slot, so later swaying happens
        // around the new position.
        originalPosition = transform.localPosition.x;
    }

    public void PointerEnter()
    {
        cardShuffle.Play();
        isSelected = true;
    }
    public void PointerExit()
    {
        // Reports that no card is hovered, which starts the deck's delayed hide.
        transform.parent.gameObject.GetComponent<CardDeckController>().NoCardsSelected();
        isSelected = false;
    }

    public void PointerClick()
    {
        // Clicks do nothing outside the player's turn.
        if (!transform.parent.GetComponent<CardDeckController>().IsPlayerTurn())
            return;

        // Only Tiles cards react, and only while the deck still has tile plays left this turn.
        if (currentRoom.GetComponent<RoomUI>().CardType() == "Tiles" && transform.parent.GetComponent<CardDeckController>().CanPlayTilesCard())
        {
            GameObject.Find("RoomBuilder").gameObject.GetComponent<RoomBuilderController>().ShowUI(gameObject);
            currentRoom.GetComponent<RoomUI>().Select();
            transform.Find("Effects").gameObject.GetComponent<CardEffects>().SelectCard();
        }
    }

    void Update()
    {
        if (isSelected)
        {
            // This runs every frame while hovered, so the deck keeps shifting the other cards and
            // stays raised.
            transform.parent.gameObject.GetComponent<CardDeckController>().CardSelected(gameObject);
            ResetPosition();
            // Grows along a sine curve at 1.5 degrees per frame, reaching 90 after 60 frames,
            // where scale is originalScale plus maxScale (0.5); at 30 degrees the extra is 0.25.
            if (currentScaleDeg < 90f)
            {
                currentScaleDeg += scaleSpeed;
                float newScale = originalScale + Mathf.Sin(Mathf.Deg2Rad * currentScaleDeg) * maxScale;
                transform.localScale = new Vector3(newScale, newScale, newScale);
            }
            return;
        }
        // When not selected, the card shrinks back along the same curve until the angle returns to
        // 0.
        if (currentScaleDeg > 0f)
        {
            currentScaleDeg -= scaleSpeed;
            float newScale = originalScale + Mathf.Sin(Mathf.Deg2Rad * currentScaleDeg) * maxScale;
            transform.localScale = new Vector3(newScale, newScale, newScale);
        }
    }

    public void Move(Vector2 direction)
    {
        // Vector2.right lowers the angle toward 90, moving the card up to 200 units right;
        // Vector2.left raises it toward 270, moving it left; the angle stops at those limits.
        if (direction.x == 1f && currentDeg > 90f)
        {
            currentDeg -= moveSpeed;
        }
        if (direction.x == -1f && currentDeg < 270f)
        {
            currentDeg += moveSpeed;
        }
        transform.localPosition = new Vector3(originalPosition + Mathf.Sin(Mathf.Deg2Rad * currentDeg) * maxPosition, transform.localPosition.y, 0f);
    }

    public void ResetPosition()
    {
        // Steps the angle back toward 180, where the sine is 0 and the card sits on
        // originalPosition.
        if (currentDeg > 180f)
        {
            currentDeg -= moveSpeed;
        }
        else if (currentDeg < 180f)
        {
            currentDeg += moveSpeed;
        }
        transform.localPosition = new Vector3(originalPosition + Mathf.Sin(Mathf.Deg2Rad * currentDeg) * maxPosition, transform.localPosition.y, 0f);
    }

    public void CreateRoom()
    {
        currentRoom.GetComponent<RoomUI>().CreateRoom();
    }

    /// <summary>
    /// Reverses PointerClick: clears the effect selection, resets the room preview and hides the
    /// room builder.
    /// </summary>
    public void CancleSelect()
    {
        transform.Find("Effects").GetComponent<CardEffects>().DeselectCard();
        currentRoom.GetComponent<RoomUI>().Reset();
        GameObject.Find("RoomBuilder").gameObject.GetComponent<RoomBuilderController>().HideUI();
    }

    public string CardType()
    {
        return currentRoom.GetComponent<RoomUI>().CardType();
    }

    public void DecayCard()
    {
        decay--;
        UpdateDecay();

        // At zero or below, the deck destroys this card and lays out the rest again.
        if (decay <= 0)
        {
            transform.parent.GetComponent<CardDeckController>().RemoveCard(gameObject);
        }
    }

    public void PlayTilesCard()
    {
        transform.parent.GetComponent<CardDeckController>().PlayTilesCard();
    }

    public int GetEntranceCount()
    {
        return entranceCount;
    }
}
