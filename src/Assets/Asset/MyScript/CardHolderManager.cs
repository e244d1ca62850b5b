/*
 * Acts as a scene-wide singleton that gives access to both players' card managers, hands and
 * number and spell holders. It forwards hero-skill checks to the matching number-card holder and
 * broadcasts glow events that each Card subscribes to in Start. It also rolls a value and sends it
 * to the server.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CardHolderManager : MonoBehaviour
{
    public static CardHolderManager Instance { get; private set; }

    #region DictionaryHolder
    [HideInInspector] public int random;
    [HeaderAttribute("Player Section")]
    public CardManager playerCardManager;
    public Hand playerHand;
    [HeaderAttribute("Opponent Section")]
    public CardManager opponentCardManager;
    public Hand opponentHand;
    [HeaderAttribute("Number Card Holder")]
    [SerializeField] public CardHolder playerNumberCardHolder;
    [SerializeField] public CardHolder opponentCardHolder;
    [HeaderAttribute("Spell Card Holder")]
    [SerializeField] public CardHolder playerSpellCardHolder;
    [SerializeField] public CardHolder opponentSpellCardHolder;
    #endregion
    private void Awake()
    {
        Instance = this;
    }

    public event EventHandler OnShowCardGlow;
    public event EventHandler OnHideCardGlow;

    public bool PlayerCanUseMainSkill()
    {
        return playerNumberCardHolder.HeroCardCanUseMainSkill();


    }

    public bool PlayerCanUseSubSkill()
    {
        return playerNumberCardHolder.HeroCardCanUseSubSkill();

    }

    public bool OpponentCanUseMainSkill()
    {
        return opponentCardHolder.OpponentHeroCardCanUseMainSkill();

    }

    public bool OpponentCanUseSubSkill()
    {
        return opponentCardHolder.OpponentHeroCardCanUseSubSkill();

    }

    public async void FlipCoin()
    {
        // Integer Random.Range excludes its upper bound, so this yields 1 through 6 like a die.
        random = UnityEngine.Random.Range(1, 7);
        await NakamaServer.Instance.ServerRPC_GetDiceResult(random);
    }


    /// <summary>
    /// Each subscribed card turns its glow off only if its visual is still in hand.
    /// </summary>
    public void HideCardGlow()
    {
        OnHideCardGlow?.Invoke(this, EventArgs.Empty);
    }

    public void ShowCardGlow()
    {
        OnShowCardGlow?.Invoke(this, EventArgs.Empty);
    }
}
