/*
 * Drives the on-screen look of one card that trails a logical Slot. Initialize binds the Slot,
 * reparents the card under its owner's card holder, picks a curve and hooks the Slot's drag,
 * pointer, drop and hero-selection events; until then Update does nothing. Each frame the card
 * eases toward the slot plus a fan-curve lift, swings its z rotation from how far it lags, and
 * turns its tilt parent according to hand state. Pointer and draw handlers scale the card with
 * DOTween, and the shake parent plays punch tweens on selection.
 */
using UnityEngine;
using EditorAttributes;
using Cards;
using DG.Tweening;

public class CardVisual : MonoBehaviour
{
    [Header("Parents, Slots, Visuals")]
    [SerializeField] private bool hide;

    [SerializeField, HideField(nameof(hide))] private Slot slot;

    [SerializeField, HideField(nameof(hide))] private CardSprite cardSprite;

    [SerializeField, HideField(nameof(hide))] public RectTransform shadow;

    [SerializeField, HideField(nameof(hide))] private RectTransform shakeParent;

    [SerializeField, HideField(nameof(hide))] private RectTransform tiltParent;


    [Header("Follow, Rotation, Tilt values")]

    [SerializeField] private bool hideValue;

    /// <summary>
    /// Per-second lerp rate toward the slot; times deltaTime, 30 at 60 fps closes half the gap each
    /// frame, and a product of 1 or more snaps straight onto the slot.
    /// </summary>
    [SerializeField, HideField(nameof(hideValue))]
    private float followSpeed;

    [SerializeField, HideField(nameof(hideValue))]
    private float rotationAmount;

    [SerializeField, HideField(nameof(hideValue))]
    private float rotationSpeed;

    [SerializeField, HideField(nameof(hideValue))] 
    private float tiltSpeed;

    [Header("Curve settings")]

    [SerializeField]
    private CurveParameters playerCurve;

    [SerializeField]
    private CurveParameters opponentCurve;

    [SerializeField]
    private CurveParameters curve;

    [Header("Private variables for movement (Slot)")]
    private Vector3 movementDelta;
    
    private Vector3 rotationDelta;

    private float curveYOffset;

    private float curveRotationOffset;

    public bool isPlayer;
    public bool isChampion;
    /// <summary>
    /// Idle sway amplitude is manualTiltAmount times tiltModifier, 15 × 0.45 = 6.75 degrees when
    /// on; Awake zeroes both through TurnCardTiltOff.
    /// </summary>
    private float manualTiltAmount = 15;
    private float tiltModifier = .45f;
    public Slot Slot() { return slot; }
    private bool initialized;

    [SerializeField] public bool inHand;
    private Canvas canvas;

    [ButtonField(nameof(FlipCard))]
    [SerializeField] private Void flipCard;

    private void Awake()
    {
        initialized = false;
        inHand = false;
        canvas = GetComponent<Canvas>();
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        TurnCardTiltOff();
    }
    /// <summary>
    /// Order matters: slot must be set before the Init steps read slot.card, isPlayer before
    /// InitTransform and InitVisual use it, and initialized goes last so Update starts only after
    /// all three have run.
    /// </summary>
    public async void Initialize(Slot slot)
    {
        this.slot = slot;

        isPlayer = slot.card.GetCardData().isPlayer;

        isChampion = slot.card.GetCardData().cardType == TypeOfCard.Hero;

        InitTransform();

        InitVisual();

        InitEvents();

        initialized = true;
    }
   
    private void InitTransform()
    {
        Transform parent = null;
        // Hero cards go under the holder's first child, Spell and Num cards under its second; any
        // other card type leaves parent null, so SetParent moves the card to the scene root.
        switch (slot.card.GetCardData().cardType)
        {
            case TypeOfCard.Hero:
                parent = isPlayer ? CardHolderManager.Instance.playerCardManager.cardHolder.transform.GetChild(0).transform : CardHolderManager.Instance.opponentCardManager.cardHolder.transform.GetChild(0).transform;
                break;
            case TypeOfCard.Spell:
                parent = isPlayer ? CardHolderManager.Instance.playerCardManager.cardHolder.transform.GetChild(1).transform : CardHolderManager.Instance.opponentCardManager.cardHolder.transform.GetChild(1).transform;
                break;
            case TypeOfCard.Num:
                parent = isPlayer ? CardHolderManager.Instance.playerCardManager.cardHolder.transform.GetChild(1).transform : CardHolderManager.Instance.opponentCardManager.cardHolder.transform.GetChild(1).transform;
                break;
        }
        // Snaps to the slot's x and y while keeping this card's z; SetParent keeps world position,
        // so the card starts on its slot, and localScale is then reset to one.
        transform.position = new Vector3(slot.transform.position.x, slot.transform.position.y, transform.position.z);

        transform.SetParent(parent);

        transform.localScale = Vector3.one;
    }
    private void InitVisual()
    {
        cardSprite.Initialize(this);

        // Uses the sibling index after reparenting, e.g. index 2 for a spell gives Card_3_Spell.
        name = $"Card_{transform.GetSiblingIndex() + 1}_{slot.card.GetCardData().cardType.ToString()}";

        curve = isPlayer ? playerCurve : opponentCurve;
    }
    private void InitEvents()
    {

        slot.OnDragEvent.AddListener(Drag);

        slot.OnBeginDragEvent.AddListener(BeginDrag);

        slot.OnEndDragEvent.AddListener(EndDrag);

        slot.OnChangeParent.AddListener(Slot_OnGetDroppedToNewSlot);

        slot.OnSelectHeroCard.AddListener(Slot_OnSelectHeroCard);

        slot.OnDeselectHeroCard.AddListener(Slot_OnDeselectHeroCard);

        slot.OnPointerDownEvent.AddListener(PointerDown);

        slot.OnPointerUpEvent.AddListener(PointerUp);

    }
    /// <summary>
    /// Pushes the shadow 20 units along its local forward axis during a drag; false puts it back at
    /// the card's origin.
    /// </summary>
    public void ChangeShadowOffset(bool change)
    {
        if (change)
        {
            shadow.transform.localPosition = Vector3.forward * 20;
            return;
        }
        shadow.transform.localPosition = Vector3.zero;
    }
    /// <summary>
    /// Outside the hand a hero grows to the inspector value scaleEnter and spells or Num cards to
    /// 1.05; in the hand every type grows to 1.45. PointerUp mirrors this with scaleExit, 1 and
    /// 1.35, the same 1.35 that GetDrawn sets, so a press and release in hand returns to the drawn
    /// size.
    /// </summary>
    private void PointerDown(Slot slot)
    {
        float hero_scale = 1.45f;
        float hero_scale_drawn = scaleEnter;
        float spell_scale = 1.05f;
        if(!inHand && slot.card.cardData.cardType == TypeOfCard.Hero)
        {
            transform.DOScale(hero_scale_drawn, .15f).SetEase(Ease.OutBack);
        }
        else if(!inHand && slot.card.cardData.cardType == TypeOfCard.Spell)
        {
            transform.DOScale(spell_scale, .15f).SetEase(Ease.OutBack);
        }
        else if(!inHand && slot.card.cardData.cardType == TypeOfCard.Num)
        {
            transform.DOScale(spell_scale, .15f).SetEase(Ease.OutBack);
        }
        else if (inHand)
        {
            transform.DOScale(hero_scale, .15f).SetEase(Ease.OutBack);
        }
    }
    [SerializeField]
    private float scaleEnter;
    [SerializeField]
    private float scaleExit;
    private void PointerUp(Slot slot)
    {
        float hero_scale = 1.35f;
        float hero_scale_drawn = scaleExit;
        float spell_scale = 1f;
        if(!inHand && slot.card.cardData.cardType == TypeOfCard.Hero)
        {
            transform.DOScale(hero_scale_drawn, .15f).SetEase(Ease.OutBack);
        }
        else if(!inHand && slot.card.cardData.cardType == TypeOfCard.Spell)
        {
            transform.DOScale(spell_scale, .15f).SetEase(Ease.OutBack);
        }
        else if(!inHand && slot.card.cardData.cardType == TypeOfCard.Num)
        {
            transform.DOScale(spell_scale, .15f).SetEase(Ease.OutBack);
        }
        else if (inHand)
        {
            transform.DOScale(hero_scale, .15f).SetEase(Ease.OutBack);
        }
    }

    /// <summary>
    /// Marks the card as in hand, brings it in front of its siblings, tips it back 10 degrees on x
    /// and hides the shadow; only the player's drawn cards flip face up.
    /// </summary>
    public void GetDrawn() {
        inHand = true;
        transform.SetAsLastSibling();
        transform.DOScale(1.35f, .1f);
        tiltParent.DOLocalRotate(new Vector3(-10f, 0, 0), 0.25f);
        TurnOffShadow();
        if(isPlayer)
        {
            FlipCard();
        }
    }

    private void Update()
    {
        if (!initialized || slot == null)
            return;

        // Positioning runs first because FollowSlot and CardTilt read the offsets it stores.
        Positioning();
        FollowSlot();
        FollowRotation();
        CardTilt();

    }

    private void Positioning()
    {
        // The lift grows with sibling count: 6 siblings and a curve value of 0.5 raise the card 3
        // units. Under 5 siblings the lift is 0, so small hands lie flat; the rotation offset
        // ignores positioningInfluence.
        curveYOffset = curve.positioning.Evaluate(slot.NormalizedPosition() * curve.positioningInfluence) * slot.SiblingAmount();
        curveYOffset = slot.SiblingAmount() < 5 ? 0 : curveYOffset;
        curveRotationOffset = curve.rotation.Evaluate(slot.NormalizedPosition());
    }
    private void FollowSlot()
    {
        // While dragging, the curve lift is dropped so the card tracks the slot exactly; z is
        // never changed here.
        Vector3 newPosition = Vector3.up * (slot.IsDragging() ? 0 : curveYOffset);

        float lerpedX = Mathf.Lerp(transform.position.x, slot.transform.position.x , followSpeed * Time.deltaTime);
        float lerpedY = Mathf.Lerp(transform.position.y, slot.transform.position.y + newPosition.y, followSpeed * Time.deltaTime);
        transform.position = new Vector3(lerpedX, lerpedY, transform.position.z);
    }

    private void FollowRotation()//Card定位
    {
        // The lag is smoothed twice, at 25 per second and then at rotationSpeed, and its x part
        // becomes the z angle clamped to ±60; lagging 2 units right with rotationAmount 10 aims
        // for a 20 degree swing.
        Vector3 movement = transform.position - slot.transform.position;
        movementDelta = Vector3.Lerp(movementDelta, movement, 25 * Time.deltaTime);
        Vector3 movementRotation = movementDelta * rotationAmount;
        rotationDelta = Vector3.Lerp(rotationDelta,movementRotation,rotationSpeed * Time.deltaTime);
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, Mathf.Clamp(rotationDelta.x,-60,60));
    }

    private void CardTilt()//Tilt定位
    {
        if(isChampion)
        {
            return;
        }
        float tiltX;
        float tiltY;
        float tiltZ = 0f;


        tiltX = 0f;
        tiltY = 0f;

        // At rest the fan angle is curveRotationOffset scaled by rotationInfluence and sibling
        // count for either side; while dragging the tilt parent keeps its current z.
        if (!slot.IsDragging())
        {
            if (!isPlayer)
            {
                tiltZ = curveRotationOffset * (curve.rotationInfluence * slot.SiblingAmount());
            }
            else
            {
                tiltZ = curveRotationOffset * (curve.rotationInfluence * slot.SiblingAmount());
            }
        }
        else
        {
            if (!isPlayer)
            {
                tiltZ = tiltParent.eulerAngles.z;
            }
            else
            {
                tiltZ = tiltParent.eulerAngles.z;
            }
        }

        // Time-based sway: x follows sine and y cosine, so the tilt traces a slow circle, flat
        // while tilt is off.
        float sinTilt = Mathf.Sin(Time.time + 1) * tiltModifier;
        float cosTilt = Mathf.Cos(Time.time + 1) * tiltModifier;

        float lerpX = Mathf.LerpAngle(tiltParent.eulerAngles.x, tiltX + (sinTilt * manualTiltAmount), tiltSpeed * Time.deltaTime);
        float lerpY = Mathf.LerpAngle(tiltParent.eulerAngles.y, tiltY + (cosTilt * manualTiltAmount), tiltSpeed * Time.deltaTime);
        float lerpZ = Mathf.LerpAngle(tiltParent.eulerAngles.z, tiltZ, (tiltSpeed / 2) * Time.deltaTime);

        // Out of hand only the sway is applied and z copies the card's own z; in hand a dragged
        // card copies the card's angles, and an idle one takes x from the camera tilt and eases z
        // to the fan angle at half tiltSpeed.
        if (!inHand)
        {
            tiltParent.eulerAngles = new Vector3(lerpX, lerpY, transform.eulerAngles.z);
        }
        else
        {
            if (slot.IsDragging())
            {
                tiltParent.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z);
            }
            else
            {
                tiltParent.eulerAngles = new Vector3(CameraMovement.CameraTiltX(), transform.eulerAngles.y, lerpZ);
            }
        }

    }

    public void TurnCardTiltOn(){
        manualTiltAmount = 15f;
        tiltModifier = .45f;
    }

    public void TurnCardTiltOff(){
        manualTiltAmount = 0f;
        tiltModifier = 0f;
    }

    public void FlipCard()
    {
        cardSprite.Flip();
    }

    public void TurnOnShadow()
    {
        shadow.gameObject.SetActive(true);
    }

    public void TurnOffShadow()
    {
        shadow.gameObject.SetActive(false);
    }

    public void Slot_GetSelected()
    {
        // Punches the shake parent downward and tags the rotation punch with id 2 so a later
        // deselect can end it.
        shakeParent.DOPunchPosition(shakeParent.up * -20 * 1, .15f, 10, 1, false);
        shakeParent.DOPunchRotation(Vector3.forward * 2.5f, .15f, 20, 1).SetId(2);
    }

    public void Slot_GetDeselected()
    {
        // Kill with complete true finishes any id 2 tween before the new punch; slots whose name
        // contains Enemy bounce up, others down.
        DOTween.Kill(2, true);
        Vector2 shakeDirection = slot.name.Contains("Enemy") ? shakeParent.up * 20 : shakeParent.up * -20 ;
        shakeParent.DOPunchPosition(shakeDirection, .15f, 10, 1, false);
        shakeParent.DOPunchRotation(Vector3.forward * 2.5f, .15f, 20, 1);
    }

    private void Slot_OnSelectHeroCard(Slot slot)
    {
        Debug.Log("select hero card", gameObject);
        // Hero selection bounces upward and reuses id 2; deselecting a hero only ends that tween.
        shakeParent.DOPunchPosition(shakeParent.up * 20 * 1, .15f, 10, 1, false);
        shakeParent.DOPunchRotation(Vector3.forward * 2.5f, .15f, 20, 1).SetId(2);
    }

    private void Slot_OnDeselectHeroCard(Slot slot)
    {
        Debug.Log("deselect hero card", gameObject);
        DOTween.Kill(2, true);
    }

    private void Drag(Slot slot)//轉換SetAsLastSibling
    {
        // Runs on every drag update so the dragged card draws above its neighbours.
        transform.SetAsLastSibling();
    }

    private void BeginDrag(Slot slot)
    {
        TurnOnShadow();
        ChangeShadowOffset(true);
    }

    private void EndDrag(Slot slot)
    {
        TurnOffShadow();
        ChangeShadowOffset(false);

        slot.transform.parent.SetAsLastSibling();
        
    }

    private void Slot_OnGetDroppedToNewSlot(Slot slot)
    {
        // A dropped card moves behind its siblings and loses its shadow.
        transform.SetAsFirstSibling();
        TurnOffShadow();
    }
    
    public void ChangeFollowSpeed(int amount)
    {
        followSpeed = amount;
    }

    public void ChangeRotationAmount(int amount)
    {
        rotationAmount = amount;
    }

    public void ChangeState(bool hand)
    {
        this.inHand = hand;
    }

    public void SetAsLastSibling()
    {
        this.transform.SetAsLastSibling();
    }

    public void ChangeOverrideSorting(bool overrideSorting)
    {
        this.canvas.overrideSorting = overrideSorting;
    }

    //獲取CardVisual中的隱藏成員
    public CardSprite CardSprite() { return cardSprite; }
    public RectTransform TiltParent() { return tiltParent; }
    public Transform ShakeParent() { return shakeParent; }
}
