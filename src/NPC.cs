using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;

using Random = UnityEngine.Random;

public class NPC : MonoBehaviour
{
    // main variables
    public NPCProfile npcProfile;
    public NPCUI npcUI;
    public Vendor vendorScript;

    // local idle and combat animations
    public Animator anim;

    [HideInInspector]
    public int selectedAnswer;

    // Events
    public UnityEvent next;
    public UnityEvent end;
    public UnityEvent questaccept;
    public UnityEvent reward;
    public UnityEvent answer;
    public UnityEvent customEvent;

    private void Start()
    {
        SetupUI();
        // set npc animations 
        if (anim)
        {
            // The idle enum is sent as a float so the Animator can choose an idle type from it.
            anim.SetFloat("idleType", (float)npcProfile.idleAnim);
        }
    }

    public void SetupUI()
    {
        if (npcUI && npcProfile) npcUI.npcName.text = npcProfile.m_NPCName;
    }

    public string ConstructGreetingSentence()
    {
        // A random line is picked and "[time]" is swapped for the lower-cased time-of-day word
        // from the profile. Random.Range with ints excludes the upper bound, so an empty array
        // throws.
        return npcProfile.greetingSentences[Random.Range(0, npcProfile.greetingSentences.Length)].Replace("[time]", npcProfile.GetTimeReplacement.ToLower());
    }

    public string ConstructHelpSentence()
    {
        return npcProfile.helpSentences[Random.Range(0, npcProfile.helpSentences.Length)].Replace("[time]", npcProfile.GetTimeReplacement.ToLower());
    }

    public string ConstructGoodbyeSentence()
    {
        return npcProfile.goodbyeSentences[Random.Range(0, npcProfile.goodbyeSentences.Length)].Replace("[time]", npcProfile.GetTimeReplacement.ToLower());
    }

    /// <summary>
    /// "[item]" is swapped for the item name; "[time]" is left untouched in purchase lines.
    /// </summary>
    public string ConstructPurchaseSentence(string itemName)
    {
        return npcProfile.purchaseSentences[Random.Range(0, npcProfile.purchaseSentences.Length)].Replace("[item]", itemName);
    }

    public string ConstructVendorRestock()
    {
        // The fallback line is used when there is no vendor or every weapon in the group has been
        // bought.
        if (!vendorScript ||vendorScript.PurchasedAllInGroup(VendorItemType.Weapon))
        {
            if (!string.IsNullOrEmpty(npcProfile.endOfStockSentence)) return npcProfile.endOfStockSentence;
            else return "I'm sold out, not sure when I'll have any more items. Ask the devs.";
        }
        // Only the weapon group is checked here, whatever type WaitingForRestock is given.
        TimeData timeUntilUnlock = vendorScript.TimeUntilUnlock(VendorItemType.Weapon);
        int daysUntilRestock = timeUntilUnlock.day;
        int hoursUntilRestock = (int) timeUntilUnlock.hour;
        // One day gives the singular "day"; two or more give "days".
        if (daysUntilRestock > 0 && daysUntilRestock == 1)
        {
            return $"I'll be restocking in {daysUntilRestock} day.";
        }
        else if (daysUntilRestock > 0 && daysUntilRestock > 1 )
        {
            return $"I'll be restocking in {daysUntilRestock} days.";
        }
        else if (daysUntilRestock <= 0 && hoursUntilRestock == 1)
        {
            return $"I'll be restocking in {hoursUntilRestock} hour.";
        }
        else
        {
            return $"I'll be restocking in {hoursUntilRestock} hours.";
        }
    }

    /// <summary>
    /// Returns null when the profile lists no greeting animations, so callers must check before
    /// setting a trigger.
    /// </summary>
    public string ConstructGreetingAnim()
    {
        if(npcProfile.greetingAnims.Length>0)
        return npcProfile.greetingAnims[Random.Range(0,npcProfile.greetingAnims.Length)].ToString();
        else
            return null;
    }

    public string ConstructHelpAnim()
    {
        if (npcProfile.helpAnims.Length == 0) return null;
        return npcProfile.helpAnims[Random.Range(0, npcProfile.helpAnims.Length)].ToString();
    }

    public string ConstructGoodbyeAnim()
    {
        if (npcProfile.goodbyeAnims.Length == 0) return null;
        return npcProfile.goodbyeAnims[Random.Range(0, npcProfile.goodbyeAnims.Length)].ToString();
    }

    public string ConstructPurchaseAnim()
    {
        if (npcProfile.purchaseAnims.Length == 0) return null;
        return npcProfile.purchaseAnims[Random.Range(0, npcProfile.purchaseAnims.Length)].ToString();
    }

    // display ui funcitons
    public void OpenDialogue()
    {
        npcUI.uiRemarkGroup.SetActive(false);
        npcUI.uiDialogueGroup.SetActive(true);
    }

    public void CloseDialogue()
    {
        npcUI.uiRemarkGroup.SetActive(false);
        npcUI.uiDialogueGroup.SetActive(false);
    }

    public void PopulateCustomSentence(string sentence)
    {
        npcUI.dialogueSentence.text = sentence;
    }

    public void PopulateGenericSentence(SentenceType type)
    {
        if (type == SentenceType.greeting)
        {
            npcUI.dialogueSentence.text = ConstructGreetingSentence();
            // The check and the trigger each roll their own random pick, so the animation played
            // may differ from the one checked.
            if (anim && ConstructGreetingAnim() != null)
            {
                anim.SetTrigger(ConstructGreetingAnim());
            }
        }
        else if (type == SentenceType.goodbye)
        {
            npcUI.dialogueSentence.text = ConstructGoodbyeSentence();
            if (anim && ConstructGoodbyeAnim() != null)
            {
                anim.SetTrigger(ConstructGoodbyeAnim());
            }
        }
        else if (type == SentenceType.help)
        {
            npcUI.dialogueSentence.text = ConstructHelpSentence();
            if (anim && ConstructHelpAnim() != null)
            {
                anim.SetTrigger(ConstructHelpAnim());
            }
        }
        else if (type == SentenceType.restock)
        {
            npcUI.dialogueSentence.text = ConstructVendorRestock();
            if (anim && ConstructHelpAnim() != null)
            {
                anim.SetTrigger(ConstructHelpAnim());
            }
        }
    }

    /// <summary>
    /// Buttons are switched on but never off here, so TurnOffButtons must run first to hide
    /// leftovers from a longer answer list. More answers than answerButtons throws.
    /// </summary>
    public void PopulateAnswers(string[] answers)
    {
        for (int i = 0; i < answers.Length; i++)
        {
            //Show Button
            //Update Text
            npcUI.answerButtons[i].answerButton.gameObject.SetActive(true);
            npcUI.answerButtons[i].answerText.text = answers[i];
        }
    }
    
    public void PopulateRemark(string remark)
    {
        // Remarks are skipped while the dialogue box is open so chatter does not overlap the
        // conversation.
        if (npcUI.uiDialogueGroup.activeSelf) return; // Return if player is speaking with npc, we dont want npc chatter while player is also chatting
        npcUI.remarkName.text = npcProfile.m_NPCName;
        npcUI.uiRemarkGroup.SetActive(true);
        npcUI.remarkSentence.text = remark;
        // The remark hides itself after four seconds; a second remark starts another timer without
        // stopping the first one.
        StartCoroutine(CloseRemark());
        // Remarks play a purchase animation.
        if(anim && ConstructPurchaseAnim()!=null)
        anim.SetTrigger(ConstructPurchaseAnim());
    }

    IEnumerator CloseRemark()
    {
        yield return new WaitForSeconds(4f);
        npcUI.uiRemarkGroup.SetActive(false);
    }

    /// <summary>
    /// The trigger name is the enum name, so the Animator needs a trigger spelled exactly like each
    /// SentenceType value.
    /// </summary>
    public void PlayCustomAnimation(SentenceType t = SentenceType.none)
    {
        if (anim && t != SentenceType.none) anim.SetTrigger(t.ToString());
    }

    /// <summary>
    /// Only one control button is visible at a time; answer buttons are also hidden.
    /// </summary>
    public void ShowButton(ButtonType button)
    {
        TurnOffButtons();

        if (button == ButtonType.next)
        {
            npcUI.nextButton.gameObject.SetActive(true);
        }
        else if (button == ButtonType.end)
        {
            npcUI.endButton.gameObject.SetActive(true);
        }
        else if (button == ButtonType.quest)
        {
            npcUI.questButton.gameObject.SetActive(true);
        }
        else if (button == ButtonType.reward)
        {
            npcUI.rewardButton.gameObject.SetActive(true);
        }
    }

    public void TurnOffButtons()
    {
        npcUI.nextButton.gameObject.SetActive(false);
        npcUI.endButton.gameObject.SetActive(false);
        npcUI.questButton.gameObject.SetActive(false);
        // Finish and reward buttons are optional and checked before use; next, end and quest must
        // be assigned.
        if (npcUI.finishButton) npcUI.finishButton.gameObject.SetActive(false);
        if (npcUI.rewardButton) npcUI.rewardButton.gameObject.SetActive(false);

        for (int j = 0; j < npcUI.answerButtons.Length; j++)
        {
            npcUI.answerButtons[j].answerButton.gameObject.SetActive(false);
        }
    }
    
    public void InvokeCustomEvent()
    {
        customEvent.Invoke();
    }
    
    /////PLAYER DIALOGUE OPTIONS

    //The npc script holds the running of the conversation
    //It holds bookmarks for what functions to run based on button presses and can freely call for changes in animation and/or dialogue
    //The dialogue editor must follow this structure:
    //HOST DIALOGUE <------------------------ Dialogue tree starts here and goes back to this function
    //---->PLAYER DIALOGUE(Next)-->RUN NPCNEXTDIALOGUE ---->HOST DIALOGUE <-- Go back up to host dialogue
    //---->PLAYER DIALOGUE(End)-->RUN NPCENDDIALOGUE ---->CLOSE DIALOGUE BOX
    //--->PLAYER DIALOGUE(Quest)-->RUN NPCQUESTDIALOGUE ---->CLOSE DIALOGUE BOX OR ---->PLAYER DIALOGUE(Finish) RUN NPC FINISHQUESTDIALOGUE ---->CLOSE DIALOGUE BOX OR ETC
    //END DIALOGUE <------- If there are no more host dialogues, END DIALOGUE USED TO CLOSE DIALOGUE BOXES
    //Player next button press triggers this event
    public void NextClick()
    {
        //DO NOT add more than 1 listener. 
        next.Invoke();
    }

    //Player end button press triggers this event
    public void EndClick()
    {
        //DO NOT add more than 1 listener. 
        end.Invoke();
    }

    //Player quest button press triggers this event
    public void QuestClick()
    {
        //DO NOT add more than 1 listener. 
        questaccept.Invoke();
    }

    public void RewardClick()
    {
        //DO NOT add more than 1 listener. 
        reward.Invoke();
    }
    
    /// <summary>
    /// selectedAnswer is set before the event fires so listeners read the clicked index, counting
    /// from 0.
    /// </summary>
    public void AnswerClick(int i)
    {
        //Pass the answer value from button count. 
        //First button being 0. 
        selectedAnswer = i;

        //DO NOT add more than 1 listener. 
        answer.Invoke();
    }

    //Check if we are waiting for restock
    public bool WaitingForRestock(VendorItemType type = VendorItemType.Weapon)
    {
        // True while the group's unlock time is still ahead of the current game time. The type
        // must be a key in groupUnlockTimes.
        return vendorScript.groupUnlockTimes[type] > TimeData.currentTime;
    }
}
