using UnityEngine;
using Stem;
using Sirenix.OdinInspector;

public class Ceiling : Construct
{
    public override ConstructType GetConstructType()
    {
        return ConstructType.Ceiling;
    }

    protected void OnEnable()
    {
        // The fade check is delayed 0.1s so it runs after the enable finishes.
        if(PlayerInfo.player && PlayerInfo.playerState == States.Building)
        {
            this.Invoke("DelayFadeCheck", .1f);
        }
    }


    /// <summary>
    /// When building is opened, restore contextual adjusting
    /// </summary>
    public override void OnBeginBuilding()
    {
        base.OnBeginBuilding();

        /// CONTEXTUAL FADING
        TempShowBuildingCheck(0);
    }

    public override void HandleSubscriptions()
    {
        base.HandleSubscriptions();
        EventHandler.GlobalFadeChange += TempShowBuildingCheck;
    }
    public override void HandleUnsubscriptions()
    {
        base.HandleUnsubscriptions();
        EventHandler.GlobalFadeChange -= TempShowBuildingCheck;
    }
    protected void DelayFadeCheck()
    {
        if (PlayerInfo.playerState == States.Building)
        {
            EventHandler.OnContextualFadeAdjust(ConstructionPreviewer.contextualLevelHeight);
        }

    }

    /// <summary>
    /// A function which provides temporary fading for roofs/ceilings while compatible pieces exist in preview mode and in a building
    /// </summary>
    /// <param name="i"></param>
    protected void TempShowBuildingCheck(int i)
    {
        // Only ceilings in the building the player is in react.
        if (PlayerInfo.currentBuilding == null || PlayerInfo.currentBuilding != building) return;

        bool validPreview = ConstructionPreviewer.previewTarget is Construct;
        Construct con = ConstructionPreviewer.previewTarget as Construct;
        // Fading applies only while the preview is a ceiling or roof that can connect to this
        // piece.
        if (validPreview && Construct.CheckConstructCompatibilities(con.constructType, ConstructType.ALL_CEILINGS_ROOFS) && con.buildSettings.HasConnectionFor(constructType))
        {

            // Fade pieces exactly one floor above the player when the fade level equals the
            // player's floor; otherwise drop the temporary fade.
            if (Building.playerFloorLevel == Building.globalFadeLevel && floorNum == Building.playerFloorLevel + 1 && Construct.CheckConstructCompatibilities(this.constructType, ConstructType.ALL_CEILINGS_ROOFS))
            {
                occluder.AddFadeSource(FadeSource.Temp);

            }
            else
            {
                occluder.RemoveFadeSource(FadeSource.Temp);
            }

        }
    }

    /// <summary>
    /// Activates fade if:
    /// -The Player is in a building
    /// -Peice is compatible with preview target
    /// -The given levelsAbovePlayer is 1 & building floor    
    /// </summary>
    /// <param name="levelsAbovePlayer"></param>
    public override void ContextualFadeAdjust(int levelsAbovePlayer)
    {
        if (!PlayerInfo.currentBuilding) return;

        // previewTarget must be a Construct with contextual connections for this piece.
        Construct previewCon = ConstructionPreviewer.previewTarget as Construct;
        if (previewCon == null || previewCon.buildSettings.GetConnectionsOfType(ConnectionShowType.Contextual, GetConstructType()).Count == 0)
        {
            return;
        }

        // Fade only the floor just above the player, and only while the player is under a roof.
        if (levelsAbovePlayer == 1 && floorNum == PlayerInfo.currentBuilding.currentFloor + 1)
        {
            if (Building.playerUnderRoof)
            {
                occluder.AddFadeSource(FadeSource.Temp);
                return;
            }
        }

        if (levelsAbovePlayer == 0)
        {
            // At level 0, first-floor pieces keep their temporary fade.
            if (floorNum != 1)
            {
                occluder.RemoveFadeSource(FadeSource.Temp);
            }

        }
    }

    protected override void EndPreview()
    {
        base.EndPreview();
        // Temporary fades are removed only when the player is inside a building.
        if(PlayerInfo.currentBuilding != null)
        {
            occluder.RemoveFadeSource(FadeSource.Temp);
        }

    }
}
