/*
 * Shows a timed resource notification that gathers repeated gains or losses into running totals
 * while visible and hides itself once its timer reaches zero. Each add or remove restarts the
 * timer, and ResetNotifcation clears the totals so the next notification starts fresh.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class NotificationController : MonoBehaviour
{
	public ResourceTypes thisResource;
	public float offTime = 1.7f;
	public int curAmount;
	public int removeAmount;
	public TextMeshProUGUI textMain;
	public TextMeshProUGUI textFull;
	public Image bar;
	public Image icon;
	public Image backing;
	public Animator anim;
	public float curOffTime;

	private void Awake()
	{
		curOffTime = offTime;
		anim = GetComponent<Animator>();
	}

	/// <summary>
	/// Update runs only while the object is active, so the countdown pauses once it hides itself.
	/// </summary>
	private void Update()
	{
		curOffTime -= Time.deltaTime;

		if (curOffTime <= 0)
		{
			ResetNotifcation();
		}
	}

	public void AddNotification(int amount, Scriptable_Resource resource)
	{
		icon.enabled = true;

		// While visible, amounts add to the running total and the timer restarts, e.g. +5 then +3
		// shows "+8"; when hidden, the total starts over at this amount.
		if (gameObject.activeSelf)
		{
			curOffTime = offTime;
			curAmount += amount;
			// The bracketed figure is the player's current total for the resource, set in smaller
			// text.
			textMain.text = "+" + curAmount.ToString("n0") + " <size=10>(" + Player_ResourceManager.Instance.GetResourceAmount(resource, true).ToString() + ")";
			anim.SetTrigger("Add");
		}
		else
		{
			gameObject.SetActive(true);

			curOffTime = offTime;
			curAmount = amount;
			textMain.enabled = true;
			textFull.enabled = false;
			textMain.text = "+" + curAmount.ToString("n0") + " <size=10>(" + Player_ResourceManager.Instance.GetResourceAmount(resource, true).ToString() + ")";
		}

	}

	public void RemoveNotification(int amount, Scriptable_Resource resource)
	{
		icon.enabled = true;

		// Losses use their own removeAmount, so gains and losses are not netted against each
		// other.
		if (gameObject.activeSelf)
		{
			curOffTime = offTime;
			removeAmount += amount;
			textMain.text = "-" + removeAmount.ToString("n0") + " <size=10>(" + Player_ResourceManager.Instance.GetResourceAmount(resource, true).ToString() + ")";
			anim.SetTrigger("Add");
		}
		else
		{
			gameObject.SetActive(true);

			curOffTime = offTime;
			removeAmount = amount;
			textMain.enabled = true;
			textFull.enabled = false;
			icon.enabled = true;
			textMain.text = "-" + removeAmount.ToString("n0") + " <size=10>(" + Player_ResourceManager.Instance.GetResourceAmount(resource, true).ToString() + ")";
		}

	}

	public void FullNotification(string newText)
	{
		// Turning the object off and on forces a fresh enable even when it was already showing.
		gameObject.SetActive(false);
		gameObject.SetActive(true);

		curOffTime = offTime;

		textMain.enabled = false;
		textFull.enabled = true;
		textFull.text = newText;
		icon.enabled = false;
	}

	public void UpdateTutorialNotificationUI(string newText)
	{
		textMain.text = newText;
	}

	public void UpdateInformationUI(string newTitle, string newParagraph)
	{
		textMain.text = newTitle;
	}

	public void ResetNotifcation()
	{
		curAmount = 0;
		removeAmount = 0;
		gameObject.SetActive(false);
		textMain.enabled = true;
		textFull.enabled = false;
	}


}
