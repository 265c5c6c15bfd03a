/*
 * A trade box for one resource. The player steps a quantity up or down in stackAmount increments,
 * kept between one stack and maxStackAmount, and the box prices that quantity at the resource's
 * buy and sell prices. AddCount and RemoveCount set a held flag and reset a timer. Update starts a
 * repeating step after half a second of holding, and StopCounting cancels it. Every change and
 * trade reruns UpdateUI, which recomputes totals and enables buttons against the player's holdings
 * in Player_ResourceManager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Stem;

public class ResourceBox : MonoBehaviour
{
    public Scriptable_Resource thisResource, currency;
    /// <summary>
    /// Seconds since the last manual or repeated step; each step resets it to zero.
    /// </summary>
    private float t = 0f;
    private bool addClicked = false, removeClicked = false;

    public bool canAfford = false;
    /// <summary>
    /// buyTotal and sellTotal are cached by UpdateUI and read by Buy, Sell and CheckBuyAmount, so
    /// UpdateUI must run before those.
    /// </summary>
    private int buyTotal, sellTotal, currentAmount;

    [SoundID]
    public ID buySFX;
    [SoundID]
    public ID sellSFX;
    [SoundID]
    public ID openSFX;

    [SoundID]
    public ID increase;
    [SoundID]
    public ID decrease;

    public GameObject UIGroup;
    public Image fillImage;
    public TextMeshProUGUI barText, buyText, sellText;
    public Button buyButton, sellButton;

    void Start()
    {
        // The quantity starts at one stack, which is also the floor that RemoveCount enforces.
        currentAmount = thisResource.stackAmount;
        UpdateUI();
        Setup();
    }

    void Update()
    {
        // After a step, its flag stays set while t accumulates. Past 0.5 seconds the flag is
        // cleared and the matching step is scheduled every 0.05 seconds until StopCounting cancels
        // it.
        if (addClicked || removeClicked)
        {
            if (t <= 0.5f)
                t += 1 * Time.deltaTime;
            else
            {
                if (addClicked)
                {
                    addClicked = false;
                    InvokeRepeating("AddCount", 0f, 0.05f);
                }
                else if (removeClicked)
                {
                    removeClicked = false;
                    InvokeRepeating("RemoveCount", 0f, 0.05f);
                }
            }
        }
    }

    public void AddCount()
    {
        // Does nothing at the cap. Otherwise it adds one stack and clamps. With stackAmount 10 and
        // max 25, 20 becomes 30, which clamps to 25.
        if (currentAmount >= thisResource.maxStackAmount)
            return;

        t = 0f;
        addClicked = true;
        currentAmount += thisResource.stackAmount;
        if (currentAmount >= thisResource.maxStackAmount)
            currentAmount = thisResource.maxStackAmount;

        UpdateUI();
        SoundManager.Play3D(increase, transform.position);
    }

    public void RemoveCount()
    {
        // Never goes below one stack. With stackAmount 10, 25 becomes 15, then 15 becomes 5, which
        // clamps to 10.
        if (currentAmount <= thisResource.stackAmount)
            return;

        t = 0f;
        removeClicked = true;
        currentAmount -= thisResource.stackAmount;
        if (currentAmount <= thisResource.stackAmount)
            currentAmount = thisResource.stackAmount;

        UpdateUI();
        SoundManager.Play3D(decrease, transform.position);
    }

    /// <summary>
    /// Clears both flags so Update stops waiting, and cancels whichever repeating step is running.
    /// </summary>
    public void StopCounting()
    {
        removeClicked = false;
        addClicked = false;
        CancelInvoke("RemoveCount");
        CancelInvoke("AddCount");
    }

    void UpdateUI()
    {
        // Each total is quantity times unit price. The int cast drops any fractional part.
        var doublePrice = currentAmount * thisResource.buyPrice;
        buyTotal = (int)doublePrice;
        var doublePrice2 = currentAmount * thisResource.sellPrice;
        sellTotal = (int)doublePrice2;

        barText.text = "<sprite index=0> " + currentAmount.ToString("n0");
        // Ratio of the quantity to the cap, which stays within 0 to 1 given the clamps in AddCount
        // and RemoveCount.
        fillImage.fillAmount = currentAmount / (float)thisResource.maxStackAmount;
        if (buyText)
            buyText.text = "Buy for " + buyTotal.ToString("n0") + " <sprite index=0>";
        if (sellText)
            sellText.text = "Sell for " + sellTotal.ToString("n0") + " <sprite index=0>";

        // Buy-side state is only evaluated when a buy button exists.
        if (buyButton)
            CheckBuyAmount();

        // Selling is enabled only when the player holds at least the current quantity. sellButton
        // and sellText are used here without a null check.
        if (HasEnoughResource())
        {
            sellButton.interactable = true;
            sellText.color = Color.white;
        }
        else
        {
            sellButton.interactable = false;
            sellText.color = UIColorLibrary.craftingColors[CraftingColor.Grey];
        }
    }

    void Setup()
    {
        // Resets the UI group to world rotation and hides it until Select.
        UIGroup.transform.rotation = Quaternion.identity;
        UIGroup.SetActive(false);
    }

    public void Buy()
    {
        // Relies on the interactable state set by the last CheckBuyAmount rather than rechecking
        // funds.
        if (!buyButton || !buyButton.interactable)
            return;

        // The resource is granted and buyTotal is taken from currency. The buttons are then
        // re-evaluated against the new holdings.
        Player_ResourceManager.Instance.AddResource(thisResource, currentAmount);
        Player_ResourceManager.Instance.RemoveResource(currency, buyTotal);

        CheckBuyAmount();
        UpdateUI();

        SoundManager.Play3D(buySFX, transform.position);
    }

    public void Sell()
    {
        // Gated by the sell button state that UpdateUI last set.
        if (!sellButton.interactable)
            return;

        Player_ResourceManager.Instance.AddResource(currency, sellTotal);
        Player_ResourceManager.Instance.RemoveResource(thisResource, currentAmount);

        if (buyButton)
            CheckBuyAmount();

        UpdateUI();

        SoundManager.Play3D(sellSFX, transform.position);
    }

    /// <summary>
    /// Affordable when the first resource entry holds at least buyTotal and this resource plus the
    /// quantity stays within maxAmount. canAfford is always updated, but the button and colour
    /// change only when buyText is assigned.
    /// </summary>
    void CheckBuyAmount()
    {
        if (Player_ResourceManager.Instance.resources[0].amount >= buyTotal && Player_ResourceManager.Instance.GetResourceAmount(thisResource) + currentAmount <= Player_ResourceManager.Instance.maxAmount)
        {
            canAfford = true;
            if (buyText)
            {
                buyButton.interactable = true;
                buyText.color = Color.white;
            }
        }
        else
        {
            canAfford = false;
            if (buyText)
            {
                buyButton.interactable = false;
                buyText.color = UIColorLibrary.craftingColors[CraftingColor.Grey];
            }
        }
    }

    /// <summary>
    /// Returns false only when an entry for this resource holds less than the quantity. If no entry
    /// matches, it returns true.
    /// </summary>
    bool HasEnoughResource()
    {
        for (int i = 0; i < Player_ResourceManager.Instance.resources.Length; ++i)
        {
            if (Player_ResourceManager.Instance.resources[i].resource == thisResource && Player_ResourceManager.Instance.resources[i].amount < currentAmount)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Refreshes prices against current holdings before showing the UI, since holdings may have
    /// changed while it was hidden.
    /// </summary>
    public void Select()
    {
        UpdateUI();
        SoundManager.Play3D(openSFX, transform.position);
        UIGroup.SetActive(true);
    }

    public void DeSelect()
    {
        UIGroup.SetActive(false);
    }
}
