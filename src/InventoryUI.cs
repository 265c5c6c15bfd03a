using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// HUD singleton under the main camera: the inventory panel the player toggles, the resource
/// counters and resource notifications the resource manager binds to, short text notifications,
/// the resource description popup and the screen fade animator.
/// </summary>
public class InventoryUI : MonoBehaviour
{
    public static InventoryUI Instance { get; private set; }
    public static bool inventoryOpen;

    public Animator screenFade;

    [Header("Inventory")]
    public GameObject inventoryPanel;

    /// <summary>
    /// Counters in the same order as Player_ResourceManager.resources, which takes their text and
    /// fill image.
    /// </summary>
    [Header("Resources")]
    public Cost[] resources;
    public NotificationController[] notifications;

    [Header("Text Notifications")]
    public NotificationController notificationPrefab;
    public Transform notificationParent;

    [Header("Resource PopUp")]
    public GameObject resourcePopUp;
    public TextMeshProUGUI popUpName;
    public TextMeshProUGUI popUpDescription;
    public Image popUpIcon;

    /// <summary>
    /// Set by the press that toggled the panel and cleared by the release, so the same callback
    /// replayed every frame toggles only once.
    /// </summary>
    private bool inputHeld;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        inventoryOpen = false;
        inventoryPanel.SetActive(false);
        DisableResourcePopUp();
    }

    void OnDestroy()
    {
        if (Instance != this)
            return;

        Instance = null;
        inventoryOpen = false;
    }

    /// <summary>
    /// Toggles the panel on a press; holding the button or replaying its callback does nothing more
    /// until it is released.
    /// </summary>
    public void HandleInput(InputAction.CallbackContext context)
    {
        if (context.canceled)
        {
            inputHeld = false;
            return;
        }

        if (!context.started && !context.performed)
            return;

        if (inputHeld)
            return;

        inputHeld = true;

        if (inventoryOpen)
            CloseInventory();
        else
            OpenInventory();
    }

    public void OpenInventory()
    {
        inventoryOpen = true;
        inventoryPanel.SetActive(true);
    }

    public void CloseInventory()
    {
        inventoryOpen = false;
        inventoryPanel.SetActive(false);
        DisableResourcePopUp();
    }

    /// <summary>
    /// Shows a message notice that hides itself after its offTime and is then removed.
    /// </summary>
    public void CreateNotification(string message)
    {
        NotificationController notification = Instantiate(notificationPrefab, notificationParent);
        notification.FullNotification(message);
        Destroy(notification.gameObject, notification.offTime);
    }

    public void UpdateResourcePopUp(Scriptable_Resource resource)
    {
        popUpName.text = resource.itemName.ToString();
        popUpDescription.text = resource.description;
        popUpIcon.sprite = resource.icon;
        resourcePopUp.SetActive(true);
    }

    public void DisableResourcePopUp()
    {
        resourcePopUp.SetActive(false);
    }
}
