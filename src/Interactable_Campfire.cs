/*
 * Campfire that burns fuel taken from the player's resources. AddCount moves stepAmount of the
 * fuel type from the player into the fire, up to maxAmount. ToggleOn lights the fire or puts it
 * out. While the fire is lit, Update calls BurnFire, which spends one fuel unit every burnTime
 * seconds and puts the fire out when it runs dry. When the SaveRefineries event fires, the state
 * is saved into SaveManager.refineries under the campfire's world position, and Start reads it
 * back from that same key.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Stem;
using UnityEngine.Events;

public class Interactable_Campfire : MonoBehaviour
{
    public bool lit;
    [Header("Campfire Variables")]
    public Fuel fuel;


    public Button lightButton;
    public TextMeshProUGUI lightButtonText;
    public GameObject canvasGroup;
    public GameObject[] fireLight;
    public ParticleSystem fireExtinguishParticle;
  
    [SoundID]
    public ID increase;
    [SoundID]
    public ID stop;
  
    [SoundID]
    public ID extinguish;
    [SoundID]
    public ID open;
    [SoundID]
    public ID close;

    public int startAmount;
    public int maxAmount;
    public int stepAmount;

    /// <summary>
    /// Seconds one fuel unit lasts; BurnFire restarts the countdown at this value and draws the
    /// fill image as the share that remains.
    /// </summary>
    public int burnTime = 30;
    public float healInterval = 5f;
    public int healAmount = 5;

    public UnityEvent onDeslect;

    private Player_ResourceManager playerResources;
    void Start()
    {
        LoadData();
        UpdateUI();
        canvasGroup.transform.rotation = Quaternion.Euler(0, 0, 0);
        playerResources = Player_ResourceManager.Instance;
        EventHandler.SaveRefineries += SaveData;
    }

    private void OnDestroy()
    {
        EventHandler.SaveRefineries -= SaveData;
    }


    // Update is called once per frame
    void Update()
    {
        if (lit)
        {
            BurnFire();
        }
    }
    public void AddCount()
    {

        // An empty stock, or a fire already at or above maxAmount, plays the stop sound and adds
        // nothing.
        if (Player_ResourceManager.Instance.GetResourceAmount(fuel.fuelType, true) == 0)
        {
            SoundManager.Play(stop);
            return;
        }
        if (fuel.amount >= maxAmount)
        {
            SoundManager.Play(stop);
            return;
        }
        for (int i = 0; i < playerResources.resources.Length; i++)
        {
            if (playerResources.resources[i].resource == fuel.fuelType)
            {
                // Fuel moves only in whole steps: with a stepAmount of 5, a player holding 4 gets
                // no transfer and hears no sound.
                if (playerResources.resources[i].amount >= stepAmount)
                {
                    fuel.amount += stepAmount;
                    fuel.text.enabled = true;
                    fuel.text.text = fuel.amount.ToString("n0");
                    fuel.icon.color = new Color32(255, 255, 255, 255);
                    playerResources.RemoveResource(fuel.fuelType, stepAmount, false, true);
                    SoundManager.Play(increase);
                    lightButton.interactable = true;
                    UpdateUI();
                    return;
                }
            }
        }

    }

    public void ToggleOn()
    {
        // The flag is flipped first, and LightFire sets it back when there is no fuel, so toggling
        // an empty fire leaves it unlit.
        lit = !lit;
        if(lit)
        {
            LightFire();
        }
        else
        {
            ExtinguishFire();
        }
    }

    public void LightFire()
    {
        if (fuel.amount == 0)
        {
            lit = false;
            return;
        }
        lit = true;
        lightButtonText.text = "Extinguish";
        for (int i = 0; i < fireLight.Length; i++)
        {
            fireLight[i].SetActive(true);
        }
    }

    public void ExtinguishFire()
    {
        fireExtinguishParticle.Play();
        SoundManager.Play3D(extinguish, transform.position);
        for (int i = 0; i < fireLight.Length; i++)
        {
            fireLight[i].SetActive(false);
        }
        lit = false;
        CancelInvoke();
        lightButtonText.text = "Light";

        if (fuel.amount <= 0)
        {
            fuel.amount = 0;
            lightButton.interactable = false;
            fuel.icon.color = new Color32(255, 255, 255, 80);
            fuel.text.enabled = false;
        }
    }


    void BurnFire()
    {
        if (fuel.amount == 0)
        {
            ExtinguishFire();
            return;
        }
        // A unit is spent as each burn period begins. With 5 units and a full 30-second countdown,
        // the count drops to 4 after 30 seconds and reaches 0 after 150, and the next frame puts
        // the fire out.
        if (fuel.curBurnTime <= 0)
        {
            fuel.amount--;
            fuel.curBurnTime = burnTime;
            fuel.text.text = fuel.amount.ToString("n0");
        }
        fuel.curBurnTime -= Time.deltaTime;

        // The fill is the remaining share of the current period; for example, 12 of 30 seconds
        // gives 0.4.
        fuel.imageFill.fillAmount = fuel.curBurnTime / burnTime;

    }
    public void UpdateUI()
    {

        if (fuel.amount <= 0)
        {
            lightButton.interactable = false;
            return;
        }

        lightButton.interactable = true;

    }

    public void Select()
    {
        canvasGroup.SetActive(true);
        SoundManager.Play(open);
    }

    public void Deselect()
    {
        canvasGroup.SetActive(false);
        SoundManager.Play(close);
        onDeslect.Invoke();
    }

    public void SaveData()
    {
        // The fire is stored as a refinery record holding one fuel and keyed by position, so it
        // only finds its saved state again at the same world position.
        RefineryObject data = new RefineryObject();

        data.positionID = new SerializableVector3(transform.position);
        data.active = lit;

        Fuel[] tempFuel = new Fuel[1];
        tempFuel[0] = fuel;

        data.SaveFuels(tempFuel);

        if (SaveManager.refineries.ContainsKey(data.positionID))
        {
            SaveManager.refineries[data.positionID] = data;
        }
        else
        {
            SaveManager.refineries.Add(data.positionID, data);

        }

    }



    public void LoadData()
    {
        SerializableVector3 posID = new SerializableVector3(transform.position);
        bool exists = SaveManager.refineries.ContainsKey(posID);

        var data = exists ? SaveManager.refineries[posID] : null;

        lit = exists ? data.active : false;

        // With no saved record the fire starts unlit and empty with a 30-second countdown; a saved
        // record must hold at least one fuel.
        fuel.amount = exists ? data.fuels[0].amount : 0;
        fuel.curBurnTime = exists ? data.fuels[0].burnTime : 30f;


        // This first fill is computed against the fuel type's burnTime, while BurnFire redraws it
        // against this component's burnTime field.
        fuel.imageFill.fillAmount = fuel.curBurnTime / fuel.fuelType.burnTime;

        fuel.text.text = fuel.amount.ToString("n0");
        if (fuel.amount == 0)
        {
            fuel.icon.color = new Color32(255, 255, 255, 80);
            fuel.imageFill.fillAmount = 0;
            fuel.text.enabled = false;
        }
        else
        {
            fuel.icon.color = new Color32(255, 255, 255, 255);
            fuel.text.enabled = true;
        }

        if (lit)
        {
            LightFire();
        }
    }

}
