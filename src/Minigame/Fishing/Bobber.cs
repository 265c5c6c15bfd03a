/*
 * Drives a fishing bobber's position, sound and particles from the fishing minigame's state.
 * Update reads FishingController.GameState each frame. In Pregame the bobber bobs on a sine wave
 * at the rod's landing point, or slides toward targetPos while tugging is set. In Active it hops
 * between random points around the landing point. State-change events, subscribed in OnEnable and
 * removed in OnDisable, reset targetPos and start or stop effects, and the line's WaterEnter event
 * plays the entry effects.
 */
using Stem;
using UnityEngine;

namespace Minigame.Fishing
{
    public class Bobber : MonoBehaviour
    {
        public Transform bobber;
        
        public FishingLineBehaviour line;
        
        public AudioSource audioSource;
        public FishingRod fishingRod;
        [SoundID]
        public ID waterEnterSFX;
        public ParticleSystem waterEnterParticle;
        public ParticleSystem bobbingParticles;
        [SoundID]
        public ID hookedSFX;
        public ParticleSystem hookedParticle;
        public ParticleSystem splashingParticle;
        public AudioClip splashingSound;
        [SoundID]
        public ID bigHookedSFX;
        public ParticleSystem bigHookedParticle;
        public ParticleSystem bigSplashingParticle;
        public AudioClip bigSplashingSound;
        
        public float gentleBobOffset = -0.2f;
        public float bobAmplitude = .25f; 
        public float bobSpeed = 3f;
        public float erraticBobberOffset = .5f;
        public float erraticRadius = (2f);
        public float erraticMoveSpeed = 5f;
        public Vector2 waitBetweenMovements = new Vector2(0f, 0.25f);
        
        public Vector3 targetPos;
        /// <summary>
        /// Point the bobber bobs around while it pauses between erratic hops; it is set from the
        /// reached target before a new target is picked.
        /// </summary>
        private Vector3 erraticWaitPos;
        /// <summary>
        /// Last measured distance from the bobber to targetPos; it is recomputed every Active frame
        /// and after each new pick.
        /// </summary>
        public float distance;
        
        /// <summary>
        /// Time.time value until which the bobber pauses; it starts at zero, so the first Active
        /// frame moves straight away.
        /// </summary>
        private float waitTime;
        
        public bool tugging;
        
        /// <summary>
        /// Swings between -bobAmplitude and +bobAmplitude; at speed 3 one cycle takes 2π/3, about
        /// 2.1 seconds.
        /// </summary>
        private float SinWaveValue => bobAmplitude * Mathf.Sin(bobSpeed * Time.time);
        

        #region Unity methods
        
        private void Awake() => SetUpAudioSource();

        private void OnEnable() => Subscribe();

        private void OnDisable() => Unsubscribe();

        private void Update()
        {
            // Any state other than Pregame or Active leaves the bobber where it is.
            switch (FishingController.GameState)
            {
                case MinigameState.Pregame:
                {
                    if (tugging)
                    {
                        MoveToRelativePosition();
                    }
                    else
                    {
                        GentleBobAtPoint(fishingRod.bobberLandingPosition);
                    }
                    break;
                }
                case MinigameState.Active:
                {
                    ErraticMovement();
                    break;
                }
                default:
                    return;
            }
        }
        
        #endregion
        
        #region Subscriptions
        
        private void SetUpAudioSource()
        {
            // If there isn't already an audio source, find one on one of the child objects
            if (!audioSource)
            {
                audioSource = GetComponentInChildren<AudioSource>();
            }
            // Looping is set so that a splash clip keeps playing until StopAllEffects stops the
            // source.
            audioSource.playOnAwake = false;
            audioSource.loop = true;
            audioSource.Stop();
        }

        private void Subscribe()
        {
            FishingController.GameStateChange += OnMimiGameStateChange;
            line.WaterEnter += OnWaterEnter;
        }

        private void Unsubscribe()
        {
            FishingController.GameStateChange -= OnMimiGameStateChange;
            line.WaterEnter -= OnWaterEnter;
        }

        public void OnWaterEnter()
        {
            // Sets the absolute rotation to 180 degrees around X, replacing any earlier rotation.
            bobber.eulerAngles = new Vector3(180, 0, 0);
            
            SoundManager.Play(waterEnterSFX);
            
            if(waterEnterParticle)
                waterEnterParticle.Play();
            
            if(bobbingParticles)
                bobbingParticles.Play();

        }

        private void OnMimiGameStateChange(MinigameState state)
        {
            switch (state)
            {
                case MinigameState.Pregame:
                {
                    targetPos = fishingRod.bobberLandingPosition;
                    break;
                }
                case MinigameState.Active:
                {
                    tugging = false;
                    // Subtracting Vector3.down adds height, so the first Active target sits
                    // erraticBobberOffset above the landing point (0.5 by default).
                    targetPos = fishingRod.bobberLandingPosition - Vector3.down * erraticBobberOffset;
                    
                    // Stopping first clears the pregame bobbing particles and any earlier clip
                    // before the splash chosen by fish size starts.
                    StopAllEffects();

                    if (FishingController.PatternRewardGroup.IsSmallFish)
                        PlayRegularSplashEffects();
                    else
                        PlayBigSplashEffects();
                    
                    break;
                }
                default:
                {
                    StopAllEffects();
                    break;
                }
            }
        }

        #endregion
        
        #region Movement

        private void GentleBobAtPoint(Vector3 point)
        {
            // Both offsets are vertical; with the defaults the bobber ranges from 0.45 below the
            // point to 0.05 above it.
            bobber.position = point + Vector3.up * gentleBobOffset + Vector3.up * SinWaveValue;
        }

        private void ErraticMovement()
        {
            // calculate distance left to target
            distance = Vector3.Distance(bobber.position, targetPos);

            // If the bob is within range of it's target, have it wait at that position for a set amount of time
            if (distance < .005f)
            {
                // Store the current erratic spawn as it's waiting position
                erraticWaitPos = targetPos;
                
                // choose an erratic spawn position for the bob bit
                PickNewErraticPosition();

                // The pause lasts a random 0 to 0.25 seconds by default. During it the bobber bobs
                // at the old target while distance is measured to the new one, so no second pick
                // happens.
                waitTime = Time.time + Random.Range(waitBetweenMovements.x, waitBetweenMovements.y);
            }

            if (Time.time < waitTime)
            {
                GentleBobAtPoint(erraticWaitPos);
            }
            else
            {
                // Moves at most erraticMoveSpeed units per second, so a 2-unit hop at speed 5
                // takes 0.4 seconds.
                bobber.position = Vector3.MoveTowards(bobber.position, targetPos, erraticMoveSpeed * Time.deltaTime);
            }
            

        }
        
        /// <summary>
        /// Uses targetPos as last set, which the Pregame state change sets to the landing point;
        /// the erratic speed applies here too.
        /// </summary>
        private void MoveToRelativePosition()
        {
            // move towards the target
            bobber.position = Vector3.MoveTowards(bobber.position, targetPos, erraticMoveSpeed * Time.deltaTime);
        }

        private void PickNewErraticPosition()
        {
            Vector3 pos = Random.insideUnitSphere * erraticRadius;
            // The height is overwritten, so targets lie on a horizontal disc of radius
            // erraticRadius at erraticBobberOffset above the landing point.
            pos.y = erraticBobberOffset;
            targetPos = fishingRod.bobberLandingPosition + pos;

            distance = Vector3.Distance(bobber.position, targetPos);
        }

        #endregion
        
        #region VFX
         
        private void PlayRegularSplashEffects()
        {
            SoundManager.Play(hookedSFX);

            if(hookedParticle)
                hookedParticle.Play();
            if(splashingParticle)
                splashingParticle.Play();
            if (splashingSound)
            {
                // Replaces the clip on the shared source; the source loops, so this sound
                // continues until it is stopped.
                audioSource.clip = splashingSound;
                audioSource.Play();
            }
        }

        private void PlayBigSplashEffects()
        {
            SoundManager.Play(bigHookedSFX);
            
            if(bigHookedParticle)
                bigHookedParticle.Play();
            if(bigSplashingParticle)
                bigSplashingParticle.Play();
            if (bigSplashingSound)
            {
                audioSource.clip = bigSplashingSound;
                audioSource.Play();
            }
        }

        private void StopAllEffects()
        {
            if(bobbingParticles)
                bobbingParticles.Stop();
            
            if(hookedParticle)
                hookedParticle.Stop();
            if(splashingParticle)
                splashingParticle.Stop();
            
            if(bigHookedParticle)
                bigHookedParticle.Stop();
            if(bigSplashingParticle)
                bigSplashingParticle.Stop();
            
            if(audioSource)
                audioSource.Stop();
        }

        #endregion
        
        #region Gizmos
        
        private void OnDrawGizmos()
        {
            // Drawn only in the Active state, showing the current target, the bobber's path to it
            // and the target's offset from the landing point.
            if(FishingController.GameState == MinigameState.Active)
            {
                Gizmos.color = Color.magenta;
                Gizmos.DrawRay(targetPos, Vector3.up * 3);
                Gizmos.DrawLine(bobber.position, targetPos);
                Gizmos.color = Color.red;
                Gizmos.DrawLine(fishingRod.bobberLandingPosition, targetPos);
            }
        }
        
        #endregion
    }
}
