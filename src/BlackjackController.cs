/*
 * Runs a one-player blackjack table. Betting moves currency into the pot through IncreasePot,
 * SetMaxPot and DecreasePot. StartGame deals two player cards and one dealer card on a timed
 * coroutine, and each dealt card goes through DealCard into CalculateTotalCards, which scores the
 * hand and chooses a hit, a stand or an ending. The flags gameStarted, gameEnded, flop, playerStay
 * and dealerStay are shared across these steps and decide what each call may do. Win, Bust and
 * BlackJack settle through PotWon or PotLost, Push leaves the bet in the pot, and CloseUI pays
 * held winnings and then refunds or forfeits the pot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Stem;

public class BlackjackController : MonoBehaviour
{
    /// <summary>
    /// The player must be strictly closer than this to this object for the table UI to stay open;
    /// Update closes it otherwise.
    /// </summary>
    public float interactDistance;
    private bool uiOpen;
    private bool playerStay;
    private bool dealerStay;
    private bool gameEnded;
    [SerializeField]
    private float cardDrawTime = 0.5f;
    [SerializeField]
    private GameObject cardPrefab;

    [SerializeField]
    private GameObject canvasParent;
    [SerializeField]
    private GameObject cameraZone;
    /// <summary>
    /// Best value for each side: the high total when it is 21 or less, otherwise the low total.
    /// StartGame does not reset it; the first card dealt to that side rewrites it.
    /// </summary>
    [SerializeField]
    private int dealerBest;
    /// <summary>
    /// Low totals count every ace as 1 and high totals count every ace as 11; StartGame zeroes
    /// both.
    /// </summary>
    private int dealerTotalLow;
    private int dealerTotalHigh;
    [SerializeField]
    private int playerBest;
    private int playerTotalLow;
    private int playerTotalHigh;

    [SerializeField]
    private Scriptable_Resource currency;
    /// <summary>
    /// Currency moved by each IncreasePot or DecreasePot press.
    /// </summary>
    [SerializeField]
    private int stackAmount = 5;
    /// <summary>
    /// SetMaxPot fills the pot up to this amount. IncreasePot and SetMaxPot add nothing once the
    /// pot has reached it.
    /// </summary>
    [SerializeField]
    private int maxStackAmount = 100;
    [SerializeField]
    private Fuel pot;
    [SerializeField]
    private Output winnings;
    public bool gameStarted;
    /// <summary>
    /// True while the opening cards are dealt. It lets 21 on the player's first two cards count as
    /// blackjack, and through Hit it keeps the dealer from drawing after its first card.
    /// </summary>
    private bool flop = true;
    [SerializeField]
    private List<PlayingCard> cardDeck;
    [SerializeField]
    private Sprite[] numberSprites;

    [SoundID]
    public ID takeMoney;
    [SoundID]
    public ID winSFX;
    [SoundID]
    public ID loseSFX;
    [SoundID]
    public ID increase;
    [SoundID]
    public ID decrease;
    [SoundID]
    public ID cardFlopSFX;
    [SoundID]
    public ID DealSFX;

    public Transform dealerList;
    public Transform playerList;
    public TextMeshProUGUI dealerText;
    public TextMeshProUGUI playerText;
    public Button stayButton;
    public Button hitButton;
    public Button dealButton;
    public Button closeButton;
    public Button betMaxButton;
    public Sprite[] suitSprites;

    public string[] jacksBlackjackSayings;
    public string[] jacksLoseSaying;
    public string[] jacksWinSayings;

    /// <summary>
    /// As used here, element 0 is the neutral and push colour, 1 the loss colour and 2 the win
    /// colour.
    /// </summary>
    public Color32[] textColor;

    /// <summary>
    /// Scratch values rewritten by each DealCard call: the suit's sprite and colour, and below, the
    /// hand parent.
    /// </summary>
    private Sprite sprite;
    private Color32 color;

    private Transform list;
    /// <summary>
    /// OpenUI switches these on and CloseUI switches them off.
    /// </summary>
    public GameObject[] enableOnPlay;
    void Update()
    {
        if (uiOpen == true && !WithinDistance(Player.Instance.transform))
        {
            CloseUI();
        }
    }
    /// <summary>
    /// Measures from this object to Player.Instance and returns true only when the distance is
    /// strictly below interactDistance.
    /// </summary>
    public bool WithinDistance(Transform t)
    {
        float dist = Vector3.Distance(transform.position, Player.Instance.transform.position);

        if (dist < interactDistance)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Resets the table for a visit. Deal stays disabled until a bet makes the pot positive, pot
    /// and winnings are zeroed and dimmed, and cards left from an earlier round are destroyed.
    /// </summary>
    public void OpenUI()
    {
        dealButton.interactable = false;
        dealButton.gameObject.SetActive(true);
        stayButton.gameObject.SetActive(false);
        playerText.gameObject.SetActive(false);
        dealerText.gameObject.SetActive(false);
        uiOpen = true;
        cameraZone.SetActive(true);
        canvasParent.SetActive(true);
        pot.text.enabled = false;
        winnings.text.enabled = false;
        pot.icon.color = new Color32(255, 255, 255, 10);
        winnings.icon.color = new Color32(255, 255, 255, 10);
        winnings.outline.color = new Color32(69, 72, 77, 255);
        winnings.curAmount = 0;
        pot.amount = 0;
        // Destroy is deferred to the end of the frame, so childCount and GetChild(i) stay stable
        // while this loop walks forward.
        for (int i = 0; i < dealerList.childCount; i++)
        {
            Destroy(dealerList.GetChild(i).gameObject);
        }
        for (int i = 0; i < playerList.childCount; i++)
        {
            Destroy(playerList.GetChild(i).gameObject);
        }
        for(int i = 0; i < enableOnPlay.Length; i++)
        {
            enableOnPlay[i].SetActive(true);
        }
    }
    /// <summary>
    /// Pays out held winnings first and then settles the pot. A round still in progress is stopped
    /// and its pot forfeited through PotLost; a pot that was only bet, or kept after a push, goes
    /// back through Refund.
    /// </summary>
    public void CloseUI()
    {
        uiOpen = false;
        cameraZone.SetActive(false);
        canvasParent.SetActive(false);
        TakeWinnings();
        CameraController.Instance.ResetCamera();
        for(int i = 0; i < enableOnPlay.Length; i++)
        {
            enableOnPlay[i].SetActive(false);
        }
        if (gameStarted)
        {
            gameEnded = true;
            // Stops the opening-deal and button coroutines and any dealer draw that Hit queued
            // through Invoke.
            StopAllCoroutines();
            CancelInvoke();
            hitButton.gameObject.SetActive(false);
            PotLost();
        }
        else
        {
            Refund();
        }
    }
    /// <summary>
    /// Starts a round with the bet already in the pot. It resets totals and flags, hides every
    /// table button, and starts two coroutines together: one deals the opening cards, the other
    /// shows hit and stay after a delay.
    /// </summary>
    public void StartGame()
    {
        SoundManager.Play(DealSFX);
        gameStarted = true;
        dealerTotalLow = 0;
        dealerTotalHigh = 0;
        playerTotalLow = 0;
        playerTotalHigh = 0;

        for (int i = 0; i < dealerList.childCount; i++)
        {
            Destroy(dealerList.GetChild(i).gameObject);
        }
        for (int i = 0; i < playerList.childCount; i++)
        {
            Destroy(playerList.GetChild(i).gameObject);
        }

        playerText.gameObject.SetActive(false);
        dealerText.gameObject.SetActive(false);

        stayButton.gameObject.SetActive(false);
        hitButton.gameObject.SetActive(false);
        dealButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(false);
        betMaxButton.gameObject.SetActive(false);

        playerText.color = textColor[0];

        // Must be true before DealInitialCards runs, so the opening cards can count as blackjack
        // and do not trigger dealer draws.
        flop = true;
        gameEnded = false;
        playerStay = false;
        dealerStay = false;

        EventHandler.OnAddStat("Blackjack Games", 1, null);
        StartCoroutine(DealInitialCards());   
        StartCoroutine(HitorStay(HandOwner.Player));
    }
    /// <summary>
    /// Deals player, player, then dealer, one cardDrawTime apart. With the default 0.5 the cards
    /// land at about 0, 0.5 and 1.0 seconds, before HitorStay shows the buttons at 1.5.
    /// </summary>
    IEnumerator DealInitialCards()
    {
        DealPlayerCard();

        yield return new WaitForSeconds(cardDrawTime);
        playerText.gameObject.SetActive(true);
        DealPlayerCard();
        yield return new WaitForSeconds(cardDrawTime);
        yield return new WaitForSeconds(0);
        DealDealersCard();
        // Cleared only after the dealer's first card is scored. That card totals at most 11, so
        // CalculateTotalCards asks for a dealer hit, and Hit ignores the request while flop is
        // still true; the dealer then waits for the player to stay.
        flop = false;
        dealerText.gameObject.SetActive(true);
    }

    public void PlayerStay()
    {
        Stay(HandOwner.Player);
    }
    /// <summary>
    /// Both deal entry points do nothing once gameEnded is set, so a late or queued call adds no
    /// card after an outcome.
    /// </summary>
    public void DealPlayerCard()
    {
        if (!gameEnded)
        {
            DealCard(HandOwner.Player, PickRandomCard());
        }
    }
    public void DealDealersCard()
    {
        if (!gameEnded)
        {
            DealCard(HandOwner.Dealer, PickRandomCard());
        }
    }
    /// <summary>
    /// Spawns the card under the owner's hand with its suit sprite and colour, then scores it.
    /// Scoring comes last because CalculateTotalCards may end the round or queue the next dealer
    /// draw.
    /// </summary>
    public void DealCard(HandOwner owner, PlayingCard card)
    {
        
        if (owner == HandOwner.Dealer)
        {
            list = dealerList;
        }
        else
        {
            list = playerList;
        }
        // Spades and clubs share one colour; diamonds and hearts share another.
        switch (card.suit)
        {
            case (CardSuit.Spade):
                sprite = suitSprites[0];
                color = new Color32(41, 43, 43, 255);
                break;
            case (CardSuit.Diamond):
                sprite = suitSprites[1];
                color = new Color32(135, 74, 71, 255);
                break;
            case (CardSuit.Heart):
                sprite = suitSprites[2];
                color = new Color32(135, 74, 71, 255);
                break;
            case (CardSuit.Club):
                sprite = suitSprites[3];
                color = new Color32(41, 43, 43, 255);
                break;
        }
        SoundManager.Play(cardFlopSFX);

        GameObject c = Instantiate(cardPrefab, list);
        // Dealer cards get a tilt of about -14 to -15 degrees; player cards get a random tilt
        // between -4 and 4.
        if (owner == HandOwner.Dealer)
        {
            c.transform.localEulerAngles = new Vector3(0, 0, Random.Range(-14f, -15f));
        }
        else
        {
            c.transform.localEulerAngles = new Vector3(0, 0, Random.Range(-4f, 4f));
        }
        c.GetComponent<PlayingCardUI>().CreateCard(numberSprites[card.number - 1], sprite, color);

        CalculateTotalCards(owner, card.number);
    }
    /// <summary>
    /// Adds one card to the owner's totals and decides what follows. Dealer: 21 is a dealer
    /// blackjack, or a push if the player also has 21; 16 or less asks for a hit; 17 to 20 stands;
    /// over 21 busts. Player: 21 during the opening deal is blackjack, and over 21 busts. Once the
    /// player has stayed, the final block compares the best values.
    /// </summary>
    void CalculateTotalCards(HandOwner owner, int number)
    {
        int totalLow = 0;
        int totalHigh = 0;
        // Card values: 1 is an ace worth 1 low or 11 high, 2 to 10 count at face value, and 11 and
        // up count 10.
        if (number == 1)
        {
            totalLow += 1;
            totalHigh += 11;
        }
        else if (number < 11 && number != 1)
        {
            totalLow += number;
            totalHigh += number;
        }
        else if (number >= 11)
        {
            totalLow += 10;
            totalHigh += 10;
        }
        if (owner == HandOwner.Dealer)
        {
            dealerTotalLow += totalLow;
            dealerTotalHigh += totalHigh;
            if (dealerTotalHigh <= 21)
            {
                dealerBest = dealerTotalHigh;
            }
            else
            {
                dealerBest = dealerTotalLow;
            }
            dealerText.text = "Dealer's hand (" + dealerBest + ")";
            // A dealer 21 settles the round here. gameEnded is then set, so the comparison block
            // below is skipped.
            if (dealerBest == 21 && playerBest != 21)
            {
                BlackJack(HandOwner.Dealer);
            }
            else if(dealerBest == 21 && playerBest == 21)
            {
                Push();
            }
            else if (dealerBest <= 16)
            {
                Hit(HandOwner.Dealer);
            }
            else if(dealerBest >= 17 && dealerBest <= 20)
            {
                Stay(HandOwner.Dealer);
            }
            else if(dealerBest > 21)
            {
                // Returns so the comparison below cannot run on a busted dealer total.
                Bust(HandOwner.Dealer);
                return;
            }

            // After the player stays the dealer keeps drawing (the hit requested above) until
            // standing or ending the game.
            if(playerStay && !gameEnded && !dealerStay)
            {
                return;
            }
        }
        else
        {
            playerTotalLow += totalLow;
            playerTotalHigh += totalHigh;
            // Example: ace then 6 gives low 7 and high 17, so best is 17. A further 9 gives low 16
            // and high 26, so best falls back to 16.
            if(playerTotalHigh <= 21)
            {
                playerBest = playerTotalHigh;
            }
            else
            {
                playerBest = playerTotalLow;
            }
            playerText.text = "Your hand (" + playerBest + ")";
            // flop is true only for the two opening player cards. Ace plus king (low 11, high 21)
            // is blackjack; reaching 21 later by hitting is not.
            if (playerBest == 21 && flop)
            {
                BlackJack(HandOwner.Player);
            }
            else if (playerBest > 21)
            {
                Bust(HandOwner.Player);
                return;
            }
        }

        // Reached only after the player has stayed and while no outcome has ended the round; equal
        // best values push.
        if (playerStay && !gameEnded)
        {
            if(playerBest > dealerBest)
            {
                Win(HandOwner.Player);
            }
            else if(dealerBest > playerBest)
            {
                Win(HandOwner.Dealer);
            }
            else
            {
                Push();
            }
        }
    }
    /// <summary>
    /// Shows hit and stay 1.5 seconds after the deal starts, unless the round has already ended,
    /// for example through a player blackjack on the opening cards.
    /// </summary>
    IEnumerator HitorStay(HandOwner owner)
    {
        yield return new WaitForSeconds(1.5f);
        if (!gameEnded)
        {
            hitButton.gameObject.SetActive(true);
            stayButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Dealer draws are spaced by cardDrawTime through Invoke and are refused during the opening
    /// deal or after the dealer stands. A player draw happens at once and is refused after the
    /// player stays.
    /// </summary>
    private void Hit(HandOwner owner)
    {
        if (!gameEnded)
        {
            if (owner == HandOwner.Dealer && !flop && !dealerStay)
            {
                Invoke("DealDealersCard", cardDrawTime);
            }
            else if (owner == HandOwner.Player && !playerStay)
            {
                DealPlayerCard();
            }
        }
    }
    /// <summary>
    /// A player stay deals the dealer's next card at once, which starts the dealer's draw chain in
    /// CalculateTotalCards. A dealer stay only sets its flag.
    /// </summary>
    private void Stay(HandOwner owner)
    {
        if (owner == HandOwner.Dealer)
        {
            dealerStay = true;
        }
        else if (owner == HandOwner.Player)
        {
            playerStay = true;
            DealDealersCard();
        }
    }
    /// <summary>
    /// Ends the round from the comparison. PotLost or PotWon then clears gameStarted, and a player
    /// win pays twice the pot.
    /// </summary>
    private void Win(HandOwner owner)
    {
        gameEnded = true;
        if (owner == HandOwner.Dealer)
        {
            playerText.color = textColor[1];
            playerText.text = "Lose! (" + playerBest + ")";
            dealerText.text = jacksWinSayings[Random.Range(0, jacksWinSayings.Length)] + " (" + dealerBest + ")";
            PotLost();
        }
        else if (owner == HandOwner.Player)
        {
            playerText.color = textColor[2];
            playerText.text = "Win! (" + playerBest + ")";
            dealerText.text = jacksLoseSaying[Random.Range(0, jacksLoseSaying.Length)] + " (" + dealerBest + ")";
            PotWon(2);
        }
    }
    private void Bust(HandOwner owner)
    {
        gameStarted = false;
        gameEnded = true;
        if (owner == HandOwner.Dealer)
        {
            playerText.color = textColor[2];
            playerText.text = "Win! (" + playerBest + ")";
            dealerText.text = jacksLoseSaying[Random.Range(0, jacksLoseSaying.Length)] + " (" + dealerBest + ")";
            PotWon(2);
        }
        else if (owner == HandOwner.Player)
        {
            playerText.color = textColor[1];
            playerText.text = "Bust (" + playerBest + ")";
            dealerText.text = jacksWinSayings[Random.Range(0, jacksWinSayings.Length)] + " (" + dealerBest + ")";
            PotLost();
        }
    }
    /// <summary>
    /// A player blackjack pays 2.5 times the pot; for example, 10 in the pot becomes 25 in
    /// winnings.
    /// </summary>
    private void BlackJack(HandOwner owner)
    {
        gameStarted = false;
        gameEnded = true;
        if (owner == HandOwner.Dealer)
        {
            playerText.color = textColor[1];
            playerText.text = "Lose! (" + playerBest + ")";
            dealerText.text = jacksBlackjackSayings[Random.Range(0, jacksBlackjackSayings.Length)];
            PotLost();
        }
        else if (owner == HandOwner.Player)
        {
            playerText.color = textColor[2];
            playerText.text = "Blackjack!";
            dealerText.text = jacksLoseSaying[Random.Range(0, jacksLoseSaying.Length)];
            PotWon(2.5f);
            EventHandler.OnAddStat("Blackjack Drawn", 1, null);
        }
    }
    /// <summary>
    /// Adds the rounded payout to winnings.curAmount, not to the player's currency, so payouts pile
    /// up across rounds until TakeWinnings collects them. Deal is shown but stays non-interactable
    /// until a new bet.
    /// </summary>
    private void PotWon(float multiplier)
    {
        gameStarted = false;
        float wonAmount = pot.amount * multiplier;
        winnings.curAmount += Mathf.RoundToInt(wonAmount);
        pot.text.enabled = false;
        pot.icon.color = new Color32(255, 255, 255, 10);
        winnings.icon.color = new Color32(255, 255, 255, 255);
        winnings.text.text = winnings.curAmount.ToString("n0");
        winnings.text.enabled = true;
        dealButton.interactable = false;
        stayButton.gameObject.SetActive(false);
        dealButton.gameObject.SetActive(true);
        closeButton.gameObject.SetActive(true);
        betMaxButton.gameObject.SetActive(true);
        SoundManager.Play(winSFX);
        EventHandler.OnAddStat("Blackjack Won", 1, null);
        EventHandler.OnAddStat("Blackjack Gold Won", (int)wonAmount, null);
        pot.amount = 0;
    }
    /// <summary>
    /// Forfeits the bet. The pot amount is recorded as gold lost before it is zeroed, so that order
    /// matters.
    /// </summary>
    private void PotLost()
    {
        gameStarted = false;
        pot.text.enabled = false;
        pot.icon.color = new Color32(255, 255, 255, 10);
        dealButton.interactable = false;
        stayButton.gameObject.SetActive(false);
        dealButton.gameObject.SetActive(true);
        closeButton.gameObject.SetActive(true);
        betMaxButton.gameObject.SetActive(true);
        SoundManager.Play(loseSFX);
        EventHandler.OnAddStat("Blackjack Lost", 1, null);
        EventHandler.OnAddStat("Blackjack Gold Lost", pot.amount, null);
        pot.amount = 0;
    }
    /// <summary>
    /// Leaves pot.amount and dealButton.interactable untouched, so the same bet can be dealt again
    /// at once or refunded by CloseUI.
    /// </summary>
    private void Push()
    {
        gameEnded = true;
        gameStarted = false;
        playerText.color = textColor[0];
        playerText.text = "Push (" + playerBest + ")";
        stayButton.gameObject.SetActive(false);
        dealButton.gameObject.SetActive(true);
        closeButton.gameObject.SetActive(true);
        betMaxButton.gameObject.SetActive(true);
        EventHandler.OnAddStat("Blackjack Push", 1, null);
    }
    
    /// <summary>
    /// Returns an unplayed pot to the player. On the CloseUI path, TakeWinnings has already run, so
    /// winnings.curAmount is already zero when it is cleared here.
    /// </summary>
    private void Refund()
    {
        if(pot.amount > 0)
        {
            Player_ResourceManager.Instance.AddResource(currency, pot.amount);
            SoundManager.Play(winnings.sound);
            pot.amount = 0;
            winnings.curAmount = 0;
            winnings.icon.color = new Color32(255, 255, 255, 10);
            winnings.text.enabled = false;
            ExitHoverOutput();
        }
    }
    /// <summary>
    /// Bets as much as allowed in one press. It refuses during a round, with no currency, with the
    /// pot at the cap, or with less than stackAmount owned. With at least maxStackAmount owned it
    /// tops the pot up to the cap and takes only the difference (cap 100, pot 20: takes 80).
    /// Otherwise it moves the whole holding (holding 40, pot 20: pot 60).
    /// </summary>
    public void SetMaxPot()
    {
        if(gameStarted)
        {
            return;
        }
        if (Player_ResourceManager.Instance.GetResourceAmount(currency) == 0 || pot.amount >= maxStackAmount)
        {
            SoundManager.Play(loseSFX);
            return;
        }
        else
        {
            if (stackAmount > Player_ResourceManager.Instance.GetResourceAmount(currency))
            {
                SoundManager.Play(loseSFX);
                return;
            }
            for (int i = 0; i < Player_ResourceManager.Instance.resources.Length; i++)
            {
                if (Player_ResourceManager.Instance.resources[i].resource == currency)
                {
                    if (Player_ResourceManager.Instance.resources[i].amount >= maxStackAmount)
                    {
                        int curA = pot.amount;
                        pot.amount = maxStackAmount;
                        pot.text.enabled = true;
                        pot.text.text = pot.amount.ToString("n0");
                        pot.text.color = textColor[0];
                        pot.icon.color = new Color32(255, 255, 255, 255);
                        Player_ResourceManager.Instance.RemoveResource(currency, maxStackAmount - curA, false);
                        SoundManager.Play(increase);
                        break;
                    }
                    else if (Player_ResourceManager.Instance.resources[i].amount < maxStackAmount)
                    {
                        int curA = Player_ResourceManager.Instance.resources[i].amount;
                        pot.amount += curA;
                        pot.text.enabled = true;
                        pot.text.text = pot.amount.ToString("n0");
                        pot.text.color = textColor[0];
                        pot.icon.color = new Color32(255, 255, 255, 255);
                        Player_ResourceManager.Instance.RemoveResource(currency, curA, false);
                        SoundManager.Play(increase);
                        break;
                    }
                }
            }
        }
        // Deal becomes available once anything is in the pot.
        if (pot.amount > 0)
        {
            dealButton.interactable = true;
        }
    }
    /// <summary>
    /// Adds exactly stackAmount per press from the matching resource entry, with the same refusals
    /// as SetMaxPot.
    /// </summary>
    public void IncreasePot()
    {
        if (gameStarted)
        {
            return;
        }
        if (Player_ResourceManager.Instance.GetResourceAmount(currency) == 0 || pot.amount >= maxStackAmount)
        {
            SoundManager.Play(loseSFX);
            return;
        }
        else
        {
            if (stackAmount > Player_ResourceManager.Instance.GetResourceAmount(currency))
            {
                SoundManager.Play(loseSFX);
                return;
            }
            for (int i = 0; i < Player_ResourceManager.Instance.resources.Length; i++)
            {
                if (Player_ResourceManager.Instance.resources[i].resource == currency)
                {
                    if (Player_ResourceManager.Instance.resources[i].amount >= stackAmount)
                    {
                        pot.amount += stackAmount;
                        pot.text.enabled = true;
                        pot.text.text = pot.amount.ToString("n0");
                        pot.text.color = textColor[0];
                        pot.icon.color = new Color32(255, 255, 255, 255);
                        Player_ResourceManager.Instance.RemoveResource(currency, stackAmount, false);
                        SoundManager.Play(increase);
                        break;
                    }
                }
            }
        }
        if(pot.amount > 0)
        {
            dealButton.interactable = true;
        }
    }
    /// <summary>
    /// Returns stackAmount or whatever the pot holds, whichever is less. With stackAmount 5 and a
    /// pot of 3, 3 goes back, the pot empties and deal is disabled.
    /// </summary>
    public void DecreasePot()
    {
        if (gameStarted)
        {
            return;
        }
        if (pot.amount == 0)
        {
            SoundManager.Play(loseSFX);
            return;
        }
        else
        {
            int returned = Mathf.Min(stackAmount, pot.amount);
            pot.amount -= returned;
            pot.text.text = pot.amount.ToString("n0");
            pot.icon.color = new Color32(255, 255, 255, 255);
            Player_ResourceManager.Instance.AddResource(currency, returned);
            SoundManager.Play(decrease);
        }
        if (pot.amount == 0)
        {
            dealButton.interactable = false;
        }
    }
    /// <summary>
    /// Marks the winnings pile as clickable only between rounds and only when it holds something.
    /// </summary>
    public void EnterHoverOutput()
    {
        if(gameStarted)
        {
            return;
        }
        if(winnings.curAmount > 0)
        {
            Cursor_Manager.Instance.SetCursor(CursorTypes.Click);
            winnings.hoverEffect.SetActive(true);
            winnings.outline.color = new Color32(123, 185, 31, 255);
        }
    }
    /// <summary>
    /// TakeWinnings and Refund also call this to clear the highlight after emptying the pile; it
    /// does nothing during a round.
    /// </summary>
    public void ExitHoverOutput()
    {
        if (gameStarted)
        {
            return;
        }
        Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);
        winnings.hoverEffect.SetActive(false);
        winnings.outline.color = new Color32(69, 72, 77, 255);
    }
    
    /// <summary>
    /// Moves all held winnings into the player's currency and dims the pile; with none held it
    /// returns at once.
    /// </summary>
    public void TakeWinnings()
    {
        if(winnings.curAmount == 0)
        {
            return;
        }
        Player_ResourceManager.Instance.AddResource(currency, winnings.curAmount);
        SoundManager.Play(winnings.sound);
        winnings.curAmount = 0;
        winnings.icon.color = new Color32(255, 255, 255, 10);
        winnings.text.enabled = false;
        ExitHoverOutput();
    }
    private PlayingCard PickRandomCard()
    {
        int cardIndex = Random.Range(0, cardDeck.Count);
        return cardDeck[cardIndex];
    }
}
/// <summary>
/// number selects the value rule in CalculateTotalCards and the sprite numberSprites[number - 1];
/// suit selects the suit sprite and colour.
/// </summary>
[System.Serializable]
public class PlayingCard
{
    public int number;
    public CardSuit suit;
}
