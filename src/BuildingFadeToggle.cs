/*
 * Keeps a row of floor toggles in step with Building.globalFadeLevel. While enabled it listens to
 * GlobalFadeChange and activates the toggle for the reported level, and on enable and start it
 * marks only the toggle whose index equals the current level. SetGlobalFade writes a new level and
 * calls ScrollFadeLevel(0) with this handler detached, so a change raised during that call does
 * not reach it.
 */
using UnityEngine;

public class BuildingFadeToggle : MonoBehaviour
{
    public Toggle_Elements[] toggleFloors = new Toggle_Elements[5];
    private void OnEnable()
    {
        PlayerInfo.player.SetBuildingFadeLevel();
        EventHandler.GlobalFadeChange += OnGlobalFadeChange;

        for (int i = 0; i < toggleFloors.Length; i++)
        {
            toggleFloors[i].SetUp();
            toggleFloors[i].ToggleUIOnly(i == Building.globalFadeLevel);
        }
    }
    private void Start()
    {
        for (int i = 0; i < toggleFloors.Length; i++)
        {
            toggleFloors[i].SetUp();
            toggleFloors[i].ToggleUIOnly(i == Building.globalFadeLevel);
        }
    }
    private void OnDisable()
    {
        if (PlayerInfo.player)
        {
            // Ends the global fade on disable unless the player is in Building, Edit or Screenshot
            // state; with no player it ends it.
            if(PlayerInfo.playerState != States.Building && PlayerInfo.playerState != States.Edit && PlayerInfo.playerState != States.Screenshot)
                EventHandler.OnGlobalFadeEnd();
        }
        else
        {
            EventHandler.OnGlobalFadeEnd();
        }
        EventHandler.GlobalFadeChange -= OnGlobalFadeChange;
    }
    public void SetGlobalFade(int level)
    {
        Building.globalFadeLevel = level;
        EventHandler.GlobalFadeChange -= OnGlobalFadeChange;
        Player.Instance.ScrollFadeLevel(0);
        EventHandler.GlobalFadeChange += OnGlobalFadeChange;
    }
    public void DisableHideLevel()
    {
        Building.globalFadeLevel = 4;
    }
    public void OnGlobalFadeChange(int i)
    {
        // Levels beyond the toggle array are ignored.
        if(i < toggleFloors.Length)
            toggleFloors[i].Activate();
    }
}
