/*
 * Runs one card's slot in a Unity UI hand. It takes pointer and drag input, pulls the card toward
 * the cursor while it is dragged, and on drop either places it in a spell or number holder or
 * springs it back. Awake caches the Image, RectTransform, Card and containing RectTransform, so
 * Initialize must come after it: Initialize sizes the container, subscribes to hand-drag and
 * opponent-play events and spawns a CardVisual bound to this slot. Placement animates through a
 * temporary holder before reparenting; the local path also informs the server, and the remote path
 * runs when an opponent play event arrives. Champion slots skip dragging and toggle a combat
 * selection instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EditorAttributes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class Slot : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Reports the same selected flag that both the champion click toggle and
    /// GetSelected/GetDeselected write.
    /// </summary>
    public bool GetCombatState()
    {
        return selected;
    }

    [Header("Card Logic & Visual Scripts")] 
    public CardVisual cardVisual;
    public Card card;
    [SerializeField] private bool isChampion;
    public bool isPlayer;
    /// <summary>
    /// Cap on drag follow speed, in world units per second, applied in Update.
    /// </summary>
    private readonly float mainVelocity = 350;

    private Image image;

    [HideInInspector] public RectTransform rectTransform;
    /// <summary>
    /// The containing RectTransform, cached in Awake; layout moves and reparenting act on it, while
    /// this transform carries only the drag or selection offset inside it.
    /// </summary>
    [HideInInspector] public RectTransform parent;

    [SerializeField] private bool selected;

    private bool isDragging;

    /// <summary>
    /// Raised only when a champion slot becomes selected in Select_Or_Deselect_HeroCard.
    /// </summary>
    [FormerlySerializedAs("OnPointerClickEvent")] [HideInInspector]
    public UnityEvent<Slot> OnSelectHeroCard;

    [HideInInspector] public UnityEvent<Slot> OnDragEvent;
    [HideInInspector] public UnityEvent<Slot> OnEndDragEvent;
    [HideInInspector] public UnityEvent<Slot> OnBeginDragEvent;
    [HideInInspector] public UnityEvent<Slot> OnChangeParent;
    [HideInInspector] public UnityEvent<Slot> OnDeselectHeroCard;
    [HideInInspector] public UnityEvent<Slot> OnPointerDownEvent;
    [HideInInspector] public UnityEvent<Slot> OnPointerUpEvent;
    private float pointerDownTime;
    private float pointerUpTime;
    /// <summary>
    /// When false, Select_Or_Deselect_HeroCard ignores clicks.
    /// </summary>
    public bool canClick = true;

    /// <summary>
    /// Set by an accepted OnBeginDrag and cleared at the start of every OnEndDrag, even for
    /// champion slots.
    /// </summary>
    [HideInInspector]
    public bool wasDragged;


    private void Awake()
    {
        image = GetComponent<Image>();
        rectTransform = GetComponent<RectTransform>();
        // Awake needs this object to have a parent with a RectTransform; parent stays that
        // container even after later SetParent calls move it elsewhere.
        parent = transform.parent.GetComponent<RectTransform>();
        card = GetComponent<Card>();
    }
    
    public Camera cardCamera;

    private void Start()
    {
        // Update's drag tracking converts the mouse through this camera, so the scene needs an
        // object with this name carrying a Camera.
        cardCamera = GameObject.Find("Card_Camera").GetComponent<Camera>();
    }

    public void Initialize()
    {
        // Card is read again because InitEvents reads card.cardData right after; InitCardVisual
        // comes last since the visual is initialized with this slot.
        card = GetComponent<Card>();
        InitTransform();
        InitEvents();
        InitCardVisual();
    }

    void InitTransform()
    {
        // Fixed 142x180 size with centered anchors and pivot, so an anchoredPosition of zero puts
        // the container at the center of whatever holds it.
        parent.sizeDelta = new Vector2(142, 180);
        parent.localScale = Vector3.one;
        parent.anchorMax = Vector2.one / 2;
        parent.anchorMin = Vector2.one / 2;
        parent.pivot = Vector2.one / 2;
    }

    void InitEvents()
    {
        // Only opponent cards listen for remote plays, and only when a server instance exists;
        // NakamaServer_OnPlaceCard unsubscribes after it handles a match.
        if (NakamaServer.Instance != null)
        {
            if (!card.cardData.isPlayer)
            {
                GameManager.Instance.playerCardManager.OnOpponentPlayCard += NakamaServer_OnPlaceCard;
            }
        }

        // While any card is dragged the other slots stop taking raycasts, so the drop raycast
        // reaches the section under the pointer.
        CardHolderManager.Instance.playerHand.OnDragCard += PlayerHand_OnDragCard;
        CardHolderManager.Instance.playerHand.OnNoLongerDragCard += PlayerHand_OnNoLongerDragCard;

        
    }

    void InitCardVisual()
    {
        // Instantiate replaces the prefab reference with the spawned copy, so a second call would
        // clone that copy.
        cardVisual = Instantiate(cardVisual, CardHolderManager.Instance.playerCardManager.cardHolder);
        cardVisual.transform.position = transform.position;
        cardVisual.Initialize(this);
    }

    public void GetDrawn()
    {
        // The container is lifted two levels up so it can move freely, then tweens to y -228 for
        // the player or +228 for the opponent over 0.5 seconds before being placed in the matching
        // hand.
        parent.SetParent(parent.parent.parent);
        isPlayer = card.GetCardData().isPlayer;

        var height = isPlayer ? -228 : 228;
        parent.DOAnchorPos(new Vector2(0, height), 0.5f).SetEase(Ease.OutExpo).OnComplete(() =>
        {
            parent.SetParent(isPlayer ? CardHolderManager.Instance.playerHand.transform : CardHolderManager.Instance.opponentHand.transform);
            if (isPlayer)
            {
                // After SetParent, transform.parent.parent is the hand; with 5 children including
                // this one the index becomes 3, leaving the hand's last child in place.
                parent.SetSiblingIndex(transform.parent.parent.childCount-2);
            }
            else
            {
                parent.SetAsLastSibling();
            }
            cardVisual.GetDrawn();
        });
    }

    #region Events

    private void PlayerHand_OnDragCard(object sender, EventArgs eventArgs)
    {
        // The dragged card already turned its own raycast off in OnBeginDrag, so only the other
        // slots react here.
        if (isDragging)
        {
            return;
        }
        image.raycastTarget = false;
    }

    private void PlayerHand_OnNoLongerDragCard(object sender, EventArgs eventArgs)
    {
        image.raycastTarget = true;
    }

    private void Update()
    {
        if (isDragging)
        {
            Vector2 difference = cardCamera.ScreenToWorldPoint(Input.mousePosition) - transform.position;
            // Speed is the smaller of 350 and the distance divided by deltaTime, so the card lands
            // exactly on a close target: 2 units away at deltaTime 0.02 gives 100 and moves the
            // full 2 units, while 10 units gives 500, capped to 350, moving 7.
            Vector2 velocity = difference.normalized * Mathf.Min(mainVelocity, Vector2.Distance(transform.position, cardCamera.ScreenToWorldPoint(Input.mousePosition)) / Time.deltaTime);
            transform.Translate(velocity * Time.deltaTime);

        }
    }

    void test()
    {
        // Punches the sprite's rotation by 5 degrees and its scale by a quarter over 0.15 seconds.
        cardVisual.CardSprite().transform.DOPunchRotation(Vector3.forward * 5, 0.15f, 20, 1);
        cardVisual.CardSprite().transform.DOPunchScale(Vector3.one * .25f, 0.15f, 10, 1).SetEase(Ease.OutBack);
    }

    void ClampPosition()
    {
        Vector2 screenBounds = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, Camera.main.transform.position.z));
        var position  = transform.position;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Only player-owned, in-hand, non-champion slots start a drag; isDragging stays false
        // otherwise, so Update does not move them.
        if (!isPlayer || !cardVisual.inHand || isChampion)
        {
            return;
        }

        wasDragged = true;
        OnBeginDragEvent.Invoke(this);
        isDragging = true;
        // Draws this slot above its siblings inside the container.
        transform.SetAsLastSibling();
        image.raycastTarget = false;
        CardHolderManager.Instance.playerHand.DragCard();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (isChampion)
        {
            return;
        }

        OnDragEvent.Invoke(this);
        var droppedObject = eventData.pointerCurrentRaycast.gameObject?.name;
        if (droppedObject == "Hand_Section")
        {
        }
        else if (droppedObject == "Card_Deal_Section")
        {
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Debug.Log("end drag");
        wasDragged = false;
        if (isChampion) return;
        isDragging = false;
        image.raycastTarget = true;
        CardHolderManager.Instance.playerHand.NoLongerDragCard();
        OnEndDragEvent.Invoke(this);
        // The drop target is found by object name; a raycast with no object gives a null name that
        // matches nothing and leads to Reset.
        var droppedObject = eventData.pointerCurrentRaycast.gameObject?.name;
        if (droppedObject == "Card_Deal_Section")
        {
            // Spell cards go to the spell holder and every other type to the number holder; a full
            // holder or a wrong turn phase sends the card back.
            var newHolder = card.GetCardData().cardType == Cards.TypeOfCard.Spell
                ? CardHolderManager.Instance.playerSpellCardHolder
                : CardHolderManager.Instance.playerNumberCardHolder;
            var isRightPhase = TurnManager.Instance.IsRightPhaseToPlayThisCard(card.GetCardData().cardType);
            if (!newHolder.IsAvailable() || !isRightPhase)
            {
                Reset();
                return;
            }

            GetDroppedToNewParent_Client(newHolder);
        }
        else
        {
            Reset();
        }
    }

    void GetDroppedToNewParent_Client(CardHolder newParent)
    {
        if (!card.CardIsPlayable())
        {
            Reset();
            return;
        }

        // The card is executed and added to the holder at once, so holder logic sees it while the
        // slot is still animating in tempHolder.
        card.ExecuteWhenGetDropped(true);
        newParent.AddCard(card);

        if (NakamaServer.Instance != null)
        {
            // The holder name travels to the server so the opponent's copy can locate the mirrored
            // holder by swapping Player for Enemy.
            card.GetCardData().parentName = newParent.name; // set the correct name 

            NakamaServer.Instance.ServerRPC_PlaceCard(card.cardData); // inform server     
        }

       GameManager.Instance.playerCardManager.CardManager_OnPlayCard();

        // The coroutine enlarges the visual to 2, parks the container centered in tempHolder,
        // waits 1.5 seconds, moves it into the holder at normal scale, and raises OnChangeParent
        // 0.4 seconds later, about 1.9 seconds after the drop.
        StartCoroutine(Wait());

        IEnumerator Wait()
        {
            cardVisual.ChangeState(false);



            cardVisual.ChangeOverrideSorting(true);
            cardVisual.transform.DOScale(2, 0.25f).SetEase(Ease.OutBack);
            cardVisual.ChangeRotationAmount(20);
            parent.SetParent(CardHolderManager.Instance.playerCardManager.tempHolder);
            // Anchors are centered first so that tweening anchoredPosition to zero centers the
            // container in tempHolder.
            AnchorModifier.SetAnchorsWithoutMoving(parent, Vector2.one / 2, Vector2.one / 2);
            parent.DOAnchorPos(Vector2.zero, 0.025f).SetEase(Ease.OutBack);
            rectTransform.DOAnchorPos(Vector2.zero, 0.025f).SetEase(Ease.OutBack);
            cardVisual.CardSprite().HideGlow();

            yield return new WaitForSeconds(.5f);

            yield return new WaitForSeconds(1f);

            cardVisual.CardSprite().transform.DOScale(1f, 0.15f).SetEase(Ease.InBack);
            parent.SetParent(newParent.transform);
            cardVisual.TiltParent().DOLocalRotate(Vector3.zero, 0.25f, RotateMode.Fast);

            cardVisual.transform.DOScale(1f, 0.15f).SetEase(Ease.OutBack);
            cardVisual.ChangeOverrideSorting(false);

            yield return new WaitForSeconds(.4f);

            OnChangeParent?.Invoke(this);

            yield return null;
        }
    }

    /// <summary>
    /// Mirrors an opponent's play: the coroutine runs up to its first yield inside StartCoroutine,
    /// so the card is enlarged and parked before the execute and AddCard calls below; it flips at
    /// 0.15 seconds, reparents at 1.5 and raises OnChangeParent at 1.9.
    /// </summary>
    public void GetDroppedToNewParent_Server(CardHolder newParent)
    {
        StartCoroutine(Wait());


        IEnumerator Wait()
        {

            cardVisual.ChangeState(false);
            cardVisual.ChangeOverrideSorting(true);
            cardVisual.transform.DOScale(2, 0.25f).SetEase(Ease.OutBack);
            cardVisual.ChangeRotationAmount(20);
            parent.SetParent(CardHolderManager.Instance.playerCardManager.tempHolder);
            AnchorModifier.SetAnchorsWithoutMoving(parent, Vector2.one / 2, Vector2.one / 2);
            parent.DOAnchorPos(Vector2.zero, 0.025f).SetEase(Ease.OutBack);
            rectTransform.DOAnchorPos(Vector2.zero, 0.025f).SetEase(Ease.OutBack);
            
            cardVisual.CardSprite().HideGlow();

            yield return new WaitForSeconds(.15f);

            cardVisual.CardSprite().FlipWhenPlayed(card);

            yield return new WaitForSeconds(.85f);

            yield return new WaitForSeconds(.5f);
            cardVisual.CardSprite().transform.DOScale(1f, 0.15f).SetEase(Ease.InBack);
            parent.SetParent(newParent.transform);
            cardVisual.TiltParent().DOLocalRotate(Vector3.zero, 0.25f, RotateMode.Fast);

            cardVisual.transform.DOScale(1f, 0.15f).SetEase(Ease.OutBack);
            cardVisual.ChangeOverrideSorting(false);

            yield return new WaitForSeconds(.4f);

            OnChangeParent?.Invoke(this);
        }



        card.ExecuteWhenGetDropped(false);
        newParent.AddCard(card);
    }

    /// <summary>
    /// Selecting lifts the champion 35 units and registers it with CombatManager; deselecting snaps
    /// it back to zero and clears the hero card.
    /// </summary>
    public void Select_Or_Deselect_HeroCard()
    {
        if (!canClick)
        {
            return;
        }
        if (!isChampion)
        {
            return;
        }

        if (!selected)
        {
            Debug.Log("slot select", gameObject);
            selected = true;
            transform.localPosition += Vector3.up * 35; // Move the card if selected
            OnSelectHeroCard.Invoke(this);
            CombatManager.Instance.SetPlayerHeroCard(card);
        }
        else
        {
            Debug.Log("slot deselect", gameObject);
            selected = false;
            transform.localPosition = Vector3.zero;
            CombatManager.Instance.SetPlayerHeroCard(null);
        }
    }

    /// <summary>
    /// Repeated calls do nothing while selected; the lift follows the visual's up vector, positive
    /// for the player and negative for the opponent.
    /// </summary>
    public void GetSelected(bool isPlayer)
    {
        if (selected)
        {
            return;
        }

        selected = true;
        cardVisual.Slot_GetSelected();
        if (isPlayer)
            transform.localPosition +=
                cardVisual.transform.up * 35; // Move the card if selected
        else
            transform.localPosition +=
                cardVisual.transform.up * -35; // Move the card if selected
    }

    /// <summary>
    /// Clears selection unconditionally and returns the slot to the container's center.
    /// </summary>
    public void GetDeselected()
    {
        selected = false;
        cardVisual.Slot_GetDeselected();
        transform.localPosition = Vector3.zero;
    }

    void NakamaServer_OnPlaceCard(Cards.CardData cardData)
    {
        // Heroes, cards with another id, and cards whose user id equals the first listed player's
        // name are skipped, so only the matching remote card animates.
        if (card.cardData.cardType == Cards.TypeOfCard.Hero)
        {
            return; // heroes does not get play like other cards
        }
        if (card.cardData.id != cardData.id)
        {
            return;
        }
        if (NakamaServer.Instance != null)
        {
            // if the client = player -> server has changed the state 
            if (card.GetCardData().userID == NakamaServer.Instance.playerList.players[0].playerName)
            {
                return;
            }
        }

        // The target holder is the local holder whose name has Player replaced by Enemy, so a card
        // placed in a holder named PlayerX lands in EnemyX.
        var targetHolder = GameObject.Find(cardData.parentName.Replace("Player", "Enemy"))
            .GetComponent<CardHolder>();
        GetDroppedToNewParent_Server(targetHolder);
        GameManager.Instance.playerCardManager.OnOpponentPlayCard -= NakamaServer_OnPlaceCard;
    }

    #endregion

    /// <summary>
    /// When the parent is tagged Slot, returns the grandparent's child count minus one, for example
    /// 4 with five children; otherwise 0.
    /// </summary>
    public int SiblingAmount()
    {
        if (transform.parent.CompareTag("Slot"))
        {
            return transform.parent.parent.childCount - 1;
        }

        return 0;
    }

    public bool IsDragging()
    {
        return isDragging;
    }

    /// <summary>
    /// Checks the grandparent's tag, unlike SiblingAmount, and remaps the container's index from 0
    /// through childCount minus one onto 0 through 1.
    /// </summary>
    public float NormalizedPosition()
    {
        float ownIndex = (transform.parent.GetSiblingIndex());

        if (transform.parent.parent.CompareTag("Slot"))
        {
            float max = transform.parent.parent.childCount - 1;

            return ownIndex.Remap(0, max, 0, 1);
        }

        return 0;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        OnPointerDownEvent?.Invoke(this);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        OnPointerUpEvent?.Invoke(this);
    }

    /// <summary>
    /// Springs the slot back to its container's center in 0.15 seconds and raises OnEndDragEvent
    /// again, so a rejected drop from OnEndDrag raises it twice; containers inside a hand return to
    /// the second-to-last position.
    /// </summary>
    void Reset()
    {
        Debug.Log("reset");
        rectTransform.DOAnchorPos(Vector2.zero, 0.15f).SetEase(Ease.OutBack);
        OnEndDragEvent.Invoke(this);
        if (transform.parent.parent.name.Contains("Hand"))
        {
            transform.parent.SetSiblingIndex(transform.parent.parent.childCount - 2);
        }
    }

    /// <summary>
    /// Returns the card to the player's hand as second-to-last, marks it in hand so it can be
    /// dragged again, enlarges the visual to 1.35, draws it on top and recenters its sprite.
    /// </summary>
    public void ResetToHand()
    {
        parent.SetParent(CardHolderManager.Instance.playerHand.transform);
        parent.SetSiblingIndex(CardHolderManager.Instance.playerHand.transform.childCount - 2);
        cardVisual.inHand = true;
        cardVisual.transform.DOScale(1.35f, .25f).SetEase(Ease.OutBack);
        cardVisual.transform.SetAsLastSibling();
        cardVisual.CardSprite().transform.DOLocalMove(new Vector3(0, 0, 0), 0.25f).SetEase(Ease.OutExpo);
    }

    /// <summary>
    /// Same steps as ResetToHand, but into the opponent's hand.
    /// </summary>
    public void ResetToHand_FromServer()
    {
        parent.SetParent(CardHolderManager.Instance.opponentHand.transform);
        parent.SetSiblingIndex(CardHolderManager.Instance.opponentHand.transform.childCount - 2);
        cardVisual.inHand = true;
        cardVisual.transform.DOScale(1.35f, .25f).SetEase(Ease.OutBack);
        cardVisual.transform.SetAsLastSibling();
        cardVisual.CardSprite().transform.DOLocalMove(new Vector3(0, 0, 0), 0.25f).SetEase(Ease.OutExpo);
    }

    /// <summary>
    /// Shows an inspector button that runs test.
    /// </summary>
    [SerializeField, ButtonField("test", "", 18f)] private EditorAttributes.Void t;
}
