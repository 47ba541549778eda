/*
 * Lays out and animates the dungeon master's hand of cards; when the local side is not the DM,
 * Start and Update exit early. CleanupDeck rebuilds the card array, CreateNewDeck fills it, and
 * DeckPositionReset fans the cards in an arc. Cards report hover through CardSelected and
 * NoCardsSelected, which raise the deck, or lower it through the HideDeck coroutine one second
 * after nothing is hovered. At the start of the player's turn, EndTurn decays each card, deals
 * cardDrawAmount more and refills the tile plays that PlayTilesCard spends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.Netcode;
using Unity.Netcode.Components;

public class CardDeckController : NetworkBehaviour
{
    public int numberOfCards = 1;
    public int defaultTileCardsPlayable = 3;
    private int tileCardsPlayable;
    /// <summary>
    /// spacing is the x gap between cards, maxRotation the tilt per card in degrees, and
    /// heighDisplacement the arc height at the middle of the hand.
    /// </summary>
    private float spacing = 130f, maxRotation = 3f, heighDisplacement = 50f;
    private bool noCardsSelected = true;
    private GameObject[] cardsReference;

    public GameObject cards;
    private GameObject onHandReference;
    private int cardDrawAmount;

    private float hideDeckSpeed = 1.5f;
    private float hideDeckPosition = -300f;
    /// <summary>
    /// Hide angle: 0 is the resting height, and 90 lowers the deck by 300 units.
    /// </summary>
    private float currentDeg = 0f;
    private bool hideDeck = false;
    private float originalDeckPosition;
    /// <summary>
    /// Holds the running HideDeck instance so CardSelected can stop that exact coroutine.
    /// </summary>
    private IEnumerator coroutine;
    public GameObject waitingScreen;

    //Reference
    private MasterGameManager masterManager;

    // Start is called before the first frame update
    void Start()
    {
        masterManager = GameObject.Find("MasterGameManager").GetComponent<MasterGameManager>();

        if (!masterManager.IsDM())
            return;

        // The deck starts hiding one second after load unless a card is hovered first.
        coroutine = HideDeck();
        StartCoroutine(coroutine);
        // An empty array gives CleanupDeck something to copy from on the first build.
        cardsReference = new GameObject[0];
        originalDeckPosition = transform.localPosition.y;
        waitingScreen.SetActive(!masterManager.GetIsPlayerTurn());
        CreateNewDeck(numberOfCards);
        ResetPlayableCards();
        cardDrawAmount = 2;
    }

    private void ResetPlayableCards()
    {
        tileCardsPlayable = defaultTileCardsPlayable;
        ShowPlayableCards();
    }

    public void CreateNewDeck(int setNumberOfCards)
    {
        numberOfCards = setNumberOfCards;
        // CleanupDeck resizes the array to the new count with surviving cards packed at the front,
        // so only the null slots at the end get new card instances.
        CleanupDeck();
        for (int i = 0; i < cardsReference.Length; i++)
        {
            if (cardsReference[i] == null)
                cardsReference[i] = Instantiate(cards, transform);
        }
        DeckPositionReset();
    }

    // Update is called once per frame
    void Update()
    {
        if (!masterManager.IsDM())
            return;

        // While nothing is hovered, every card eases back to its base x; a null slot ends Update
        // for this frame.
        if (noCardsSelected)
        {
            foreach (GameObject card in cardsReference)
            {
                if (card == null)
                    return;
                card.GetComponent<Card>().ResetPosition();
            }
        }
        // Sine easing at 1.5 degrees per frame over 60 frames; the y offset is sin(angle) times
        // -300, so at 90 degrees the deck sits 300 units below its start.
        if (hideDeck && currentDeg < 90f)
        {
            currentDeg += hideDeckSpeed;
            transform.localPosition = new Vector3(transform.localPosition.x, originalDeckPosition + Mathf.Sin(Mathf.Deg2Rad * currentDeg) * hideDeckPosition, 0f);

            return;
        }
        // Raising runs the same curve backwards down to 0.
        if(!hideDeck && currentDeg > 0f)
        {
            currentDeg -= hideDeckSpeed;
            transform.localPosition = new Vector3(transform.localPosition.x, originalDeckPosition + Mathf.Sin(Mathf.Deg2Rad * currentDeg) * hideDeckPosition, 0f);
        }

    }

    public void CardSelected(GameObject obj)
    {
        noCardsSelected = false;
        hideDeck = false;
        // Cancels a pending hide so the deck stays raised while a card is hovered.
        StopCoroutine(coroutine);

        // Cards before the hovered one get Vector2.left and slide left, and cards after it slide
        // right, opening a gap around it; the hovered card itself is skipped.
        bool isGoingRight = true;
        for (int i = 0; i < cardsReference.Length; i++)
        {
            if (obj == cardsReference[i])
            {
                isGoingRight = false;
                continue;
            }
            if (isGoingRight)
            {
                cardsReference[i].GetComponent<Card>().Move(Vector2.left);
                continue;
            }
            cardsReference[i].GetComponent<Card>().Move(Vector2.right);
        }

    }

    public void NoCardsSelected()
    {
        noCardsSelected = true;
        coroutine = HideDeck();
        StartCoroutine(coroutine);
    }

    public void RemoveCard(GameObject card)
    {
        // DestroyImmediate is used instead of Destroy so the card already reads as null when
        // CleanupDeck compacts the array in the same call.
        numberOfCards--;

        DestroyImmediate(card);
        CleanupDeck();
        DeckPositionReset();
    }

    private void ShowPlayableCards()
    {
        GameObject.Find("move count").gameObject.GetComponent<TMPro.TextMeshProUGUI>().SetText("Tiles: " + tileCardsPlayable.ToString());
    }

    private void CleanupDeck()
    {
        // Copies non-null cards in order into a fresh array of numberOfCards slots; any slots left
        // over stay null for CreateNewDeck to fill.
        GameObject[] temp = cardsReference;
        cardsReference = new GameObject[numberOfCards];

        int j = 0;
        foreach (GameObject card in temp)
        {
            if (card.gameObject != null)
            {
                cardsReference[j] = card;
                j++;
            }
        }
    }

    private void DeckPositionReset()
    {
        // Example for 3 cards: x is -130, 0, 130; y is 0, 50, 0 on a half sine arc; rotation is
        // 4.5, 0, -4.5 degrees, so the hand fans symmetrically around the centre.
        float centerRotation = maxRotation * numberOfCards;
        // A single card skips the division by numberOfCards - 1, which would be zero, and gets no
        // tilt.
        float cardRotationDifference = numberOfCards == 1 ? 0f : centerRotation / (numberOfCards - 1f);
        float newXPos = -(spacing * (numberOfCards - 1f)) / 2f;

        for (int i = 0; i < numberOfCards; i++)
        {
            float newCardXPos = newXPos + spacing * i;
            // 180 / (numberOfCards - 1) is integer division, so for 8 cards the step is 25
            // degrees.
            float newCardYPos = numberOfCards == 1 ? 0f : Mathf.Sin(Mathf.Deg2Rad * (180 / (numberOfCards - 1)) * i) * heighDisplacement;

            float cardRotation = centerRotation / 2f + -cardRotationDifference * i;

            cardsReference[i].GetComponent<Card>().SetPosition(new Vector3(newCardXPos, newCardYPos, 0f));
            cardsReference[i].transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, cardRotation));
        }
    }

    private IEnumerator HideDeck()
    {
        // Lowering only starts after one second; a hover within that second stops the coroutine in
        // CardSelected before the flag is set.
        yield return new WaitForSeconds(1f);
        hideDeck = true;
    }

    public bool IsPlayerTurn()
    {
        return masterManager.GetIsPlayerTurn();
    }

    public void EndTurn()
    {
        // Clears whatever is held on hand before switching the waiting screen.
        DeleteOnHand();
        waitingScreen.SetActive(!masterManager.GetIsPlayerTurn());
        // Only when the turn has just passed to the player: decay every card, then deal a bigger
        // hand.
        if(masterManager.GetIsPlayerTurn())
        {
            foreach (GameObject card in cardsReference)
            {
                if (card == null)
                    return;
                card.GetComponent<Card>().DecayCard();
            }
            // numberOfCards has already dropped for each card removed by decay, so 3 cards with
            // one expiring become 2, and the new deck has 4.
            CreateNewDeck(numberOfCards + cardDrawAmount);
            ResetPlayableCards();
        }
    }

    public bool CanPlayTilesCard()
    {
        return tileCardsPlayable > 0;
    }

    public void PlayTilesCard()
    {
        // Spends one of the per-turn tile plays; CanPlayTilesCard blocks further Tiles clicks at
        // 0.
        tileCardsPlayable--;
        ShowPlayableCards();
    }

    public void SetOnHandReferenct(GameObject obj)
    {
        onHandReference = obj;
    }

    public void DeleteOnHand()
    {
        if (onHandReference != null)
            Destroy(onHandReference);
    }

}
