/*
 * Turns a bare card object into a concrete card at runtime: the card class named in its CardData
 * is added as a component, fetched back as a Card and initialized with that data. The hand path
 * also initializes the Slot and removes this initializer after 100 ms; the hero path skips the
 * Slot and removes it at once.
 */
using System;
using System.Threading.Tasks;
using Cards;
using UnityEngine;
using EditorAttributes;

public class CardInitializer : MonoBehaviour
{
    [SerializeField] private Slot slot;
    public bool isTesting;
    public CardData cardData;
    private Card card;
    [ButtonField(nameof(Testing_InitializeInHand))]
    [SerializeField] private EditorAttributes.Void test;

    public CardScriptableObjects cardScriptableObjects;

    void Awake()
    {
        slot = GetComponent<Slot>();

        if (isTesting)
            Testing_InitializeInHand();

    }

    public async void Testing_InitializeInHand()
    {
        cardData = cardScriptableObjects.cardData;
        // Type.GetType with a plain name searches only this assembly and the core library, so
        // cardData.name must be the full name of a Card subclass there.
        Type type = Type.GetType(cardData.name);
        gameObject.AddComponent(type);

        card = gameObject.GetComponent<Card>();
        card.Initialize(cardData);
        slot.Initialize();
        await Task.Delay(100);
        Destroy(this);
    }

    public async void InitializeInHand(CardData cd)
    {
        this.cardData = cd;
        Type type = Type.GetType(cd.name);
        gameObject.AddComponent(type);

        this.card = gameObject.GetComponent<Card>();
        this.card.Initialize(cd);
        slot.Initialize();
        
        await Task.Delay(100);
        Destroy(this);
    }

    public void InitializeHeroCard(CardData cd)
    {
        this.cardData = cd;
        Type type = Type.GetType(cd.name);
        gameObject.AddComponent(type);

        this.card = gameObject.GetComponent<Card>();
        card.Initialize(cardData);
        
        Destroy(this);
    }
}
