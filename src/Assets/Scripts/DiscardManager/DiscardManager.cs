/*
 * Runs a discard selection started by a card effect. StartDiscarding stores the source card and
 * how many cards to pick, then puts the player's hand into discarding mode. Each
 * ChooseForDiscarding call adds one card, and reaching the count triggers EndDiscarding. That
 * method flips the source card, informs the server, lets an IDiscard source finish, sends the
 * chosen card names and destroys the cards. DiscardFromServer replays the opponent's discard on
 * this client.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DiscardManager : MonoBehaviour
{
    public Hand playerHand;

    public bool isDiscarding = false;

    public Card source;

    public List<Card> discardCards;

    public int targetCount = 0;

    public static DiscardManager Instance { get; private set; }

    private void Awake()
    {
        // Found by name, so the object must exist and be active when Awake runs.
        playerHand = GameObject.Find("Hand (Player)").GetComponent<Hand>();

        Instance = this;
    }

    public void StartDiscarding(int targetCount, Card source)
    {
        this.source = source;

        isDiscarding = true;

        this.targetCount = targetCount;

        playerHand.SetDiscardingMode();
    }

    public void ChooseForDiscarding(Card card)
    {
        discardCards.Add(card);

        // Ends on the exact count: targetCount 2 ends on the second chosen card.
        if (discardCards.Count == targetCount)
        {
            EndDiscarding();
        }
    }

    public void StopDiscarding()
    {
        discardCards.Clear();

        isDiscarding = false;

        playerHand.ShrinkInCards();
    }

    public async void EndDiscarding()
    {
        source.slot.cardVisual.CardSprite().FlipWhenPlayed(source);

        await NakamaServer.Instance.ServerRPC_FlipCard(source.cardData);

        isDiscarding = false;

        playerHand.ShrinkInCards();

        if (source is IDiscard _source)
        {
            _source.EndDiscarding();
        }

        NakamaServer.Discard discard = new()
        {
            discardCards = new()
        };

        foreach (var discardCard in discardCards)
        {
            discard.discardCards.Add(discardCard.name);
        }

        await NakamaServer.Instance.ServerRPC_Discard(discard);

        foreach (var discardCard in discardCards)
        {

            // Cards are destroyed one after another, each awaited before the next.
            await discardCard.Die();
        }

        discardCards.Clear();
    }

    public async void DiscardFromServer(NakamaServer.Discard discard)
    {
        List<string> convertCardsToDiscard = new();

        foreach (var discardCard in discard.discardCards)
        {
            // Names come from the sender's side, so every "Player" in a name is swapped for
            // "Enemy" to find the matching local object.
            convertCardsToDiscard.Add(discardCard.Replace("Player", "Enemy"));
        }

        foreach (var name in convertCardsToDiscard)
        {
            var card = GameObject.Find(name).GetComponent<Card>();

            await card.Die();
        }
    }
}
