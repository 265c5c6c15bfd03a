/*
 * Chooses and plays the player's footstep, roll, jump, landing and swim sounds, plus water splash
 * particles; each public method handles one movement event. The ground type comes from a downward
 * raycast from raycastPos. If the hit object has an Audio_Trigger, its material picks the sound.
 * Otherwise the terrain surfaceIndex from GetTerrainTexture is mapped to a sound through per-scene
 * switch tables. PlayerInfo.waterDepth above 0.05 switches to splash effects. Four hash sets of
 * layered sounds, edited through the static Instance by AddSoundLayers and RemoveSoundLayers, play
 * after each Step, Roll, Jump and Land that gets past its early checks.
 */
using System.Collections.Generic;
using UnityEngine;
using Stem;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class Player_AudioController : MonoBehaviour
{
    /// <summary>
    /// Each [SoundID] field names a sound played through SoundManager; fields initialised to
    /// ID.None start with no sound assigned.
    /// </summary>
    [SoundID]
    public ID squelchSteps = ID.None;
    [SoundID]
    public ID grassSteps;
    [SoundID]
    public ID stoneSteps;
    [SoundID]
    public ID dirtSteps;
    [SoundID]
    public ID sandSteps;
    [SoundID]
    public ID waterSteps;
    [SoundID]
    public ID woodSteps;
    [SoundID]
    public ID puddleSteps;
    /// <summary>
    /// Extra sounds layered over every step, filled at runtime by AddSoundLayers; being a HashSet,
    /// adding the same ID twice keeps one copy, and the roll, jump and land sets below behave the
    /// same way.
    /// </summary>
    [SoundID]
    public HashSet<ID> stepAddOns = new HashSet<ID>();
    [SoundID]
    public ID sandRoll;
    [SoundID]
    public ID grassRoll;
    [SoundID]
    public ID stoneRoll;
    [SoundID]
    public ID dirtRoll;
    /// <summary>
    /// Returned by GetRollClip whenever the roll is not over tagged outdoor terrain, including when
    /// no terrain exists or its 2-unit raycast misses.
    /// </summary>
    [SoundID]
    public ID airRoll = ID.None;
    [SoundID]
    public HashSet<ID> rollAddOns = new HashSet<ID>();
    [SoundID]
    public ID grassJump;
    [SoundID]
    public ID sandJump;
    /// <summary>
    /// Fallback for GetJumpClip outside outdoor terrain and for surface indices without a case.
    /// </summary>
    [SoundID]
    public ID stoneJump = ID.None;
    [SoundID]
    public ID dirtJump;
    [SoundID]
    public HashSet<ID> jumpAddOns = new HashSet<ID>();
    [SoundID]
    public ID grassLand;
    [SoundID]
    public ID sandLand;
    [SoundID]
    public ID stoneLand = ID.None;
    [SoundID]
    public ID dirtLand;
    [SoundID]
    public HashSet<ID> landAddOns = new HashSet<ID>();
    [SoundID]
    public ID packRollLight;
    [SoundID]
    public ID packRollHeavy;
    [SoundID]
    public ID packMoveLight;
    [SoundID]
    public ID packMoveHeavy = ID.None;
    [SoundID]
    public ID torchRoll;
    [SoundID] 
    public ID torchJump = ID.None;
    [SoundID]
    public ID swimSounds = ID.None;

    /// <summary>
    /// Origin of every downward ground raycast; Step, Jump, Land and GetRollClip read its position
    /// without a null check, so it must be assigned.
    /// </summary>
    public Transform raycastPos;
    /// <summary>
    /// Scratch position for splash particles in RollEffects and Land.
    /// </summary>
    private Vector3 effectPos;
    private GameObject player;
    private Player playerScript;
    /// <summary>
    /// Shared last raycast result: Step, Jump, Land and GetRollClip overwrite it, and Roll reads it
    /// afterwards for its water check.
    /// </summary>
    private RaycastHit camHit;
    /// <summary>
    /// Source of surfaceIndex, the terrain layer index that every clip switch maps to a sound;
    /// fetched from this same GameObject in Awake.
    /// </summary>
    private GetTerrainTexture terrainTexture;
    private ID curClipGroup;
    public LayerMask rayLayer;

    [SerializeField]
    private GameObject waterStepParticles;
    [SerializeField]
    private GameObject waterSwimParticles;
    [SerializeField]
    private Transform swimEffectsPos;
    public float waterStepYOffset = 0.1f;
    /// <summary>
    /// Trigger under the most recent object step; it is not cleared when later steps land on
    /// terrain or water.
    /// </summary>
    public Audio_Trigger curAudioTrigger;
    
    /// <summary>
    /// Set by the first Awake only; later instances leave it unchanged and are not destroyed.
    /// </summary>
    public static Player_AudioController Instance { get; private set; }
    /// <summary>
    /// Index of the foot that last stepped; it starts at -1, so the first Step with foot 0 or 1 is
    /// accepted.
    /// </summary>
    public int foot = -1;

    /// <summary>
    /// Raised only for steps onto an object with an Audio_Trigger, not for terrain or water steps.
    /// </summary>
    public UnityEvent footStep;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        // The parent is taken as the player object, so this component must sit on a child of it;
        // on a root object transform.parent is null and this throws.
        player = transform.parent.gameObject;
        playerScript = player.GetComponent<Player>();
        terrainTexture = GetComponent<GetTerrainTexture>();
    }

    /// <summary>
    /// Plays a step sound, if available.
    /// </summary>
    /// <param name="steppingFoot"></param>
    public void Step(int steppingFoot)
    {
        // A repeated foot index is ignored, so steps sound only when the feet alternate. Example:
        // Step(1), Step(1), Step(0) plays two steps.
        if(steppingFoot == foot)
        {
            return;
        }

        foot = steppingFoot;

        // Ground is searched up to 10 units below on rayLayer only; with no hit, only the add-on
        // sounds play.
        if (Physics.Raycast(raycastPos.position, Vector3.down, out camHit, 10f, rayLayer))
        {
            // Dry ground means exactly zero depth. A depth above zero but at most 0.05, or a
            // deeper hit not on the Water layer, plays no ground sound.
            if (PlayerInfo.waterDepth == 0)
            {
                // If the ground is an object
                if (camHit.collider.gameObject.GetComponent<Audio_Trigger>() != null)
                {
                    // An object's material takes priority over the terrain mapping; GetComponent
                    // runs twice, once for the test and once to store the result.
                    curAudioTrigger = camHit.collider.gameObject.GetComponent<Audio_Trigger>();
                    SoundManager.Play(GetObjectStepSound(curAudioTrigger.material));
                    footStep.Invoke();
                }
                // Play terrain step sounds
                else if (Terrain.activeTerrain != null)
                {
                    // The sound follows the terrain's surfaceIndex, not anything in camHit;
                    // GetTerrainStepClip itself has no terrain check, so this guard matters.
                    SoundManager.Play(GetTerrainStepClip());
                }
            }
            else if (PlayerInfo.waterDepth > 0.05f && (camHit.collider.gameObject.layer == LayerMask.NameToLayer("Water")))
            {
                ShallowWaterStep(camHit.point);
            }
        }

        // Add-ons play even when the raycast missed, but not when the foot check returned early.
        foreach (ID stepAddOn in stepAddOns)
        {
            SoundManager.Play(stepAddOn);
        }
    }

    /// <summary>
    /// Plays water step vfx and step sound.
    /// </summary>
    /// <param name="hitPoint"></param>
    public void ShallowWaterStep(Vector3 hitPoint)
    {
        // Lifts the splash slightly above the hit point; Vector3 is a struct, so the caller's
        // value is unchanged.
        hitPoint.y += waterStepYOffset;
        // Spawned unparented, so the splash stays where it was made while the player moves on.
        Instantiate(waterStepParticles, hitPoint, Quaternion.identity);
        SoundManager.Play(waterSteps);
    }

    /// <summary>
    /// Plays swim effects and sound.
    /// </summary>
    public void SwimEffects()
    {
        // Only the particle prefab is optional; swimEffectsPos must be set whenever the prefab is,
        // and the swim sound plays either way.
        if(waterSwimParticles != null)
        {
            // Parented to swimEffectsPos, so the effect travels with the swimmer.
            Instantiate(waterSwimParticles,swimEffectsPos.position,swimEffectsPos.rotation, swimEffectsPos);
        }
        SoundManager.Play(swimSounds);
    }

    /// <summary>
    /// Plays the roll sound.
    /// </summary>
    public void Roll()
    {
        // Plays the surface roll sound first, then the pack sound, then every roll add-on.
        SoundManager.Play(GetRollClip());
        SoundManager.Play(packRollLight);
        foreach(ID s in rollAddOns)
        {
            SoundManager.Play(s); 
        }

        // camHit holds whatever the last raycast stored. GetRollClip raycasts only when a terrain
        // is active, so otherwise this reads the hit from an earlier Step, Jump or Land. The
        // collider test covers a hit that has no collider.
        if(PlayerInfo.waterDepth > 0.05 && (camHit.collider != null) && (camHit.collider.gameObject.layer == LayerMask.NameToLayer("Water")))
        {
            ShallowWaterStep(camHit.point);
        }
    }

    /// <summary>
    /// Plays the roll effects.
    /// </summary>
    public void RollEffects()
    {
        // Only depths above 0.05 spawn anything; the outer test just excludes exact zero.
        if(PlayerInfo.waterDepth != 0f)
        {
            if (PlayerInfo.waterDepth > 0.05)
            {
                // No raycast is made here, so the splash is placed 0.35 above this object's pivot.
                effectPos = new Vector3(this.transform.position.x, this.transform.position.y + .35f, this.transform.position.z);

                Instantiate(waterStepParticles, effectPos, Quaternion.identity);
                SoundManager.Play(waterSteps);
            }
        }
    }

    public void Jump()
    {
        // The surface jump sound and pack sound need ground within 10 units; a jump with nothing
        // below plays only the add-ons.
        if (Physics.Raycast(raycastPos.position, Vector3.down, out camHit, 10f, rayLayer))
        {
            SoundManager.Play(GetJumpClip());
            SoundManager.Play(packMoveLight);
        }

        foreach (ID jumpAddOn in jumpAddOns)
        {
            SoundManager.Play(jumpAddOn);
        }
    }

    public void Land()
    {
        // Same 10-unit ground requirement for the surface landing sound.
        if (Physics.Raycast(raycastPos.position, Vector3.down, out camHit, 10f, rayLayer))
        {
            SoundManager.Play(GetLandClip());
        }

        //play the water land sound if your feet are in water
        if (PlayerInfo.waterDepth > 0.05)
        {
            // The water splash depends on depth alone, not on whether the raycast hit.
            effectPos = new Vector3(this.transform.position.x, this.transform.position.y + .35f, this.transform.position.z);

            Instantiate(waterStepParticles, effectPos, Quaternion.identity);
            SoundManager.Play(waterSteps);
        }

        // The pack sound plays on every landing, hit or not.
        SoundManager.Play(packMoveLight);

        foreach(ID landAddOn in landAddOns)
        {
            SoundManager.Play(landAddOn);
        }
    }

    /// <summary>
    /// Static entry point for other objects to layer sounds onto the single Instance; pass ID.None
    /// for any event that should stay unchanged. Does nothing until a controller has run Awake.
    /// </summary>
    public static void AddSoundLayers(ID step, ID land, ID roll, ID jump)
    {
        //return if instance isnt found
        if (!Instance){return;}

        //add sound layers to their hashsets
        if (step != ID.None) { Instance.stepAddOns.Add(step); }
        if (land != ID.None) { Instance.landAddOns.Add(land); }
        if (roll != ID.None) { Instance.rollAddOns.Add(roll); }
        if (jump != ID.None) { Instance.jumpAddOns.Add(jump); }
    }


    /// <summary>
    /// Undoes AddSoundLayers; removing an ID that was never added does nothing. The sets keep one
    /// copy per ID, so if two sources added the same ID, one removal drops it for both.
    /// </summary>
    public static void RemoveSoundLayers(ID step, ID land, ID roll, ID jump)
    {
        //return if instance isnt found
        if (!Instance) { return; }

        //remove sound layers from their hashsets
        if (step != ID.None) { Instance.stepAddOns.Remove(step); }
        if (land != ID.None) { Instance.landAddOns.Remove(land); }
        if (roll != ID.None) { Instance.rollAddOns.Remove(roll); }
        if (jump != ID.None) { Instance.jumpAddOns.Remove(jump); }
    }

    /// <summary>
    /// A surface roll sound needs an active terrain, a hit within 2 units (shorter than the 10 used
    /// elsewhere) tagged Terrain, and a scene that is neither TownScene nor a cave; any failure
    /// gives airRoll. This raycast also overwrites camHit before Roll reads it.
    /// </summary>
    private ID GetRollClip()
    {
        //A terrian exists in our active scene. Get the needed audio clip
        if(Terrain.activeTerrain != null)
        {
            //out camHit
            if (Physics.Raycast(raycastPos.position, Vector3.down, out camHit, 2f, rayLayer))
            {
                if (camHit.collider.tag == "Terrain" && SceneManager.GetActiveScene().name != "TownScene" && !SceneUtils.IsCave())
                {
                    // Maps surfaceIndex to a roll sound. Example: index 5 gives sandRoll, and
                    // index 10 has no case, so it falls to dirtRoll.
                    switch (terrainTexture.surfaceIndex)
                    {
                        case 0:
                            return sandRoll;
                        case 1:
                            return grassRoll;
                        case 2:
                            return stoneRoll;
                        case 3:
                            return dirtRoll;
                        case 4:
                            return dirtRoll;
                        case 5:
                            return sandRoll;
                        case 6:
                            return grassRoll;
                        case 7:
                            return stoneRoll;
                        case 8: //bridge
                            return grassRoll;
                        case 9: //path going to bridge
                            return dirtRoll;
                        case 11: // path in front of cliff
                            return dirtRoll;
                        default:
                            return dirtRoll;
                    }
                }
                else
                {
                    return airRoll;
                }
            }
            else { return airRoll; }

            
        }
        else { return airRoll; }
    }

    /// <summary>
    /// Unlike GetRollClip, there is no raycast or Terrain tag test: only an active terrain and the
    /// scene check decide, otherwise stoneJump.
    /// </summary>
    private ID GetJumpClip()
    {
        //A terrian exists in our active scene. Get the needed audio clip
        if(Terrain.activeTerrain != null)
        {
            if (SceneManager.GetActiveScene().name != "TownScene" && !SceneUtils.IsCave())
            {
                // Uses the same index meanings as the roll table but falls back to stone: index 6
                // gives grassJump and index 10 gives stoneJump.
                switch (terrainTexture.surfaceIndex)
                {
                    case 0:
                        return sandJump;
                    case 1:
                        return grassJump;
                    case 2:
                        return stoneJump;
                    case 3:
                        return dirtJump;
                    case 4:
                        return dirtJump;
                    case 5:
                        return sandJump;
                    case 6:
                        return grassJump;
                    case 7:
                        return stoneJump;
                    case 8: //bridge
                        return grassJump;
                    case 9: //path going to bridge
                        return dirtJump;
                    case 11: // path in front of cliff
                        return dirtJump;
                    default:
                        return stoneJump;
                }
            }
            else
            {
                return stoneJump;
            }
        }
        else { return stoneJump; }
    }

    /// <summary>
    /// Outdoor terrain uses the full index table; every other case ends in stoneLand.
    /// </summary>
    private ID GetLandClip()
    {
        
        //A terrian exists in our active scene. Get the needed audio clip
        if(Terrain.activeTerrain != null)
        {
            if (SceneManager.GetActiveScene().name != "TownScene" && !SceneUtils.IsCave())
            {
                switch (terrainTexture.surfaceIndex)
                {
                    case 0:
                        return sandLand;
                    case 1:
                        return grassLand;
                    case 2:
                        return stoneLand; //rock
                    case 3:
                        return dirtLand;
                    case 4:
                        return dirtLand;
                    case 5:
                        return sandLand;
                    case 6:
                        return grassLand;
                    case 7:
                        return stoneLand; //cave stone
                    case 8: //bridge 
                        return grassLand;
                    case 9: //path going to bridge
                        return dirtLand;
                    case 11: // path in front of cliff
                        return dirtLand;
                    default:
                        return stoneLand;
                }
            }
            else if (SceneManager.GetActiveScene().name == "PlayerControllerScene")
            {
                // Short table for that scene: indices 0 to 3 map directly, and any other index
                // gives stoneLand.
                switch (terrainTexture.surfaceIndex)
                {
                    case 0:
                        return sandLand;
                    case 1:
                        return grassLand;
                    case 2:
                        return stoneLand;
                    case 3:
                        return dirtLand;
                    default:
                        return stoneLand;
                }
            }
            else
            {
                return stoneLand; 
            }
        }
        else
        {
            return stoneLand;
        }
    }

    /// <summary>
    /// Calculates the ClipGroup to succeed, by using the terrain texture.
    /// </summary>
    /// <returns></returns>
    public ID GetTerrainStepClip()
    {
        //Check if the scene being played on isn't the Town scene
        if (SceneManager.GetActiveScene().name != "TownScene" && !SceneUtils.IsCave())
        {
            // Outdoor table, with the same index meanings as the roll, jump and land tables; index
            // 12 and unlisted values give dirtSteps.
            switch (terrainTexture.surfaceIndex)
            {
                case 0:
                    return sandSteps; //sand terrain ground texture number
                case 1:
                    return grassSteps; //grass terrain ground texture number
                case 2:
                    return stoneSteps; //rock terrain ground texture number
                case 3:
                    return dirtSteps; //dried brown grass terrain ground texture number
                case 4:
                    return dirtSteps; //mud terrain ground texture number
                case 5:
                    return sandSteps; //beach terrain ground texture number
                case 6:
                    return grassSteps; //grass mix terrain ground texture number
                case 7:
                    return stoneSteps; //cave terrain ground texture number
                case 8: //bridge over water ground texture number
                    return grassSteps;
                case 9: //path going to bridge
                    return dirtSteps;
                case 11: // path in front of cliff
                    return dirtSteps;
                case 12:
                    return dirtSteps; //dirt terrain (black) number
                default:
                    return dirtSteps;
            }
        }
        //Inside Town scene
        else if (SceneManager.GetActiveScene().name == "TownScene")
        {
            // The town terrain uses its own index order: index 1 is stone here but grass outdoors,
            // and index 5 is grass here but sand outdoors.
            switch (terrainTexture.surfaceIndex)
            {
                case 0:
                    return sandSteps; 
                case 1:
                    return stoneSteps; 
                case 2:
                    return dirtSteps;
                case 3:
                    return stoneSteps; 
                case 4:
                    return dirtSteps; 
                case 5:
                    return grassSteps; 
                case 6:
                    return dirtSteps; 
                case 7:
                    return grassSteps; 
                case 8:
                    return stoneSteps; 
                case 9:
                    return sandSteps; 
                case 10:
                    return stoneSteps; 
                default:
                    return dirtSteps;
            }
        }
        // Reached only in a cave scene other than TownScene, since the first two branches cover
        // every other case.
        return dirtSteps; //default as a last resort
        
    }

    /// <summary>
    /// Maps an Audio_Trigger material to a step sound; materials without a case fall back to
    /// stoneSteps.
    /// </summary>
    public ID GetObjectStepSound(MaterialType soundType)
    {
        switch (soundType)
        {
            case MaterialType.stone:
                return stoneSteps;

            case MaterialType.wood:
                return woodSteps;

            case MaterialType.puddle:
                return puddleSteps;

            case MaterialType.grass:
                return grassSteps;

            case MaterialType.sand:
                return sandSteps;

            case MaterialType.dirt:
                return dirtSteps;

            case MaterialType.squelch:
                return squelchSteps;

            default:
                return stoneSteps; //default value of sounds played if we dont find the specifc texture
        }
    }

}
