/*
 * Runs a timed reel minigame as a scene singleton driven by one coroutine. Setup zeroes the score
 * and starts listening for player state changes, SetFishingZone picks a random pattern and reward
 * group from a zone, and StartGame launches PlayGame. PlayGame waits a random delay, opens one
 * hook window and, once the player hooks, turns each crit of the pattern into a timed input
 * window. LogReelAttempt scores each press against the current window, CheckForEndState turns the
 * counts into Win or Lose, and every GameState assignment raises GameStateChange. Pattern is read
 * once the fish is hooked, so SetFishingZone is expected to run before that.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Stem;

namespace Minigame.Fishing
{
    public class FishingController : MonoBehaviour
    {
        /// <summary>
        /// Fail count that ends the game in Lose; SetFishingZone overwrites it with the chosen
        /// reward group's MaxFailures.
        /// </summary>
        [SerializeField] private int maxFails = 3;

        public delegate void FishingCritHandler(FishingPattern.FishingCritType type);
        public delegate void FishingCritResultHandler(FishingPattern.FishingCritType type);
        public delegate void GameStateChangeHandler(MinigameState state);

        private static FishingController _instance;
        /// <summary>
        /// Static so listeners can read it without an instance; assign it through GameState so
        /// GameStateChange is raised.
        /// </summary>
        private static MinigameState _gameState;

        /// <summary>
        /// Length in seconds of each input window; RelativeNormalTimeToInputWindow keeps it open
        /// INPUT_LENIENCY longer, so a window lasts 0.57 s in all.
        /// </summary>
        public const float CRIT_INPUT_WINDOW = .5f;
        public const float INPUT_LENIENCY = .07f;
        /// <summary>
        /// Seconds after an ignored window during which one stray press is forgiven instead of
        /// counting as another fail.
        /// </summary>
        public const float LATE_INPUT_LENIENCY = .25f;
        public const float HOOK_DELAY = .3f;
        /// <summary>
        /// Range in seconds for the random wait before the bite, x being the minimum and y the
        /// maximum.
        /// </summary>
        private static Vector2 WAIT_TIME = new Vector2(5, 25);
        /// <summary>
        /// Static deadline set by CheckForLateInput; LogReelAttempt resets it to 0 when it forgives
        /// a press, so only one press is forgiven per miss.
        /// </summary>
        private static float leniencyInputEnd = 0;

        private FishingZone fishZone;
        /// <summary>
        /// Index into the pattern's crits; -1 means before the first crit or past the last, and the
        /// latter ends the Active loop.
        /// </summary>
        private int _currentPatternStep = -1;
        /// <summary>
        /// Set by the first scored press in a window and cleared when StepThroughPattern moves on,
        /// so only one press per window is scored.
        /// </summary>
        private bool attemptMade;
        /// <summary>
        /// Compared with lastRelativeTime each frame so the crit indicator fires once on entry into
        /// a window rather than every frame.
        /// </summary>
        private int currentRelativeTime = -1;
        private int lastRelativeTime = -1;

        [SerializeField] private bool perfectWin;
        [SerializeField] private int successes;
        /// <summary>
        /// Count of Good crits that survived the probability roll; perfectWin compares successes
        /// against it.
        /// </summary>
        [SerializeField] private int spawnCrits;
        [SerializeField] private int fails;

        /// <summary>
        /// Null once the pattern is exhausted.
        /// </summary>
        private FishingPattern.FishingCrit currentCrit;
        private FishingPatternRewardGroup patternRewardGroup;

        [SerializeField][SoundID] private ID winJingle;
        [SerializeField][SoundID] private ID loseJingle;

        private float miniGameStartTime;
        private float windowStart;
        private float windowEnd;
        /// <summary>
        /// Set by a press during the hook window; ResetScore clears it.
        /// </summary>
        private bool hooked;

        public FishingPatternUI debugUI;

        public static FishingController Instance
        {
            get => _instance;
            private set => _instance = value;
        }
        
        public static MinigameState GameState 
        {
            get => _gameState;
            private set
            {
                _gameState = value;
                OnGameStateChange(value);
            }
        }
        
        public static float MiniGameStartTime => HasInstance() ? Instance.miniGameStartTime : 0;
        
        /// <summary>
        /// Fraction from 0 to 1 of the way from miniGameStartTime to the end of the last crit's
        /// window. Example: a last crit at 8 s spans 8.5 s, so 4.25 s in gives 0.5.
        /// </summary>
        public static float PlayTime => HasInstance() && Pattern ? Mathf.InverseLerp(MiniGameStartTime, MiniGameStartTime + Pattern.Last.Time + CRIT_INPUT_WINDOW, Time.time) : 0;

        public static int CurrentPatternStep => HasInstance() ? Instance._currentPatternStep : -1;
        public static FishingZone ActiveZone => Instance.fishZone;
        public static FishingPattern.FishingCrit CurrentCrit => HasInstance() ? Instance.currentCrit : null;
        public static FishingPatternRewardGroup PatternRewardGroup => HasInstance() ? Instance.patternRewardGroup : null;

        public static FishingPattern Pattern => HasInstance() && Instance.patternRewardGroup != null ? Instance.patternRewardGroup.Pattern : null;
        
        public static int CurrentRelativeTime => HasInstance() ? Instance.currentRelativeTime : -1;
        
        public static bool InEndState => GameState is MinigameState.Win or MinigameState.Lose or MinigameState.Canceled;
        
        public static event FishingCritHandler IndicateFishingCrit;
        public static event FishingCritResultHandler FishingCritResult;
        public static event GameStateChangeHandler GameStateChange;

        public static void OnIndicateFishingCrit(FishingPattern.FishingCritType type) => IndicateFishingCrit?.Invoke(type);
        public static void OnFishingCritResult(FishingPattern.FishingCritType type) => FishingCritResult?.Invoke(type);
        public static void OnGameStateChange(MinigameState state) => GameStateChange?.Invoke(state);

        /// <summary>
        /// Keeps the first controller that wakes; later ones return without replacing it.
        /// </summary>
        private void Awake()
        {
            if (_instance)
            {
                return;
            }
            
            _instance = this;
        }

        /// <summary>
        /// Puts the game back into Setup with a zeroed score and subscribes to player state
        /// changes, which End removes.
        /// </summary>
        public static void Setup()
        {
            if (!HasInstance())
            {
                return;
            }
            
            GameState = MinigameState.Setup;
            FishingZone.currentOceanZone = null;
            
            Instance.ResetScore();
            Instance.attemptMade = false;
            
            EventHandler.StateChange += Instance.OnPlayerStateChange;
        }

        /// <summary>
        /// Picks a random pattern and reward group from the zone and takes its fail limit.
        /// </summary>
        public static void SetFishingZone(FishingZone zone)
        {
            if (!HasInstance() || zone == null)
            {
                return;
            }
            
            Instance.fishZone = zone;
            Instance.patternRewardGroup = Instance.fishZone.GetRandomPatternRewardGroup();
            Instance.maxFails = Instance.patternRewardGroup.MaxFailures;
        }
        /// <summary>
        /// The zone argument is only checked for null; the round uses the zone stored by
        /// SetFishingZone.
        /// </summary>
        public static void StartGame(FishingZone zone)
        {
            if (!HasInstance() || zone == null)
            {
                return;
            }

            
            GameState = MinigameState.Pregame;
            Instance.StartCoroutine(Instance.PlayGame());

            if (Instance.debugUI)
            {
                Instance.debugUI.SetPattern();
            }
        }

        public static void Cancel()
        {
            if (!HasInstance())
            {
                return;
            }
            GameState = MinigameState.Canceled;
            End();
        }

        /// <summary>
        /// Stops PlayGame, drops the zone and unsubscribes; it leaves GameState as is, so callers
        /// set it first.
        /// </summary>
        private static void End()
        {
            if (!HasInstance())
            {
                return;
            }
            Instance.StopAllCoroutines();
            Instance.fishZone = null;
            EventHandler.StateChange -= Instance.OnPlayerStateChange;
        }
        
        /// <summary>
        /// While Active, a first press inside the window counts a success on a Good crit and loses
        /// at once on any other type; a press outside it or a repeat press costs one Bad fail
        /// unless it falls in the late leniency. Outside Active, a press inside the open hook
        /// window hooks the fish.
        /// </summary>
        public static void LogReelAttempt()
        {
            if (HasInstance() && GameState == MinigameState.Active)
            {
                // CurrentRelativeTime is the value PlayGame stored on its last frame.
                if (CurrentRelativeTime == 0 && !Instance.attemptMade)
                {
                    if (Instance.currentCrit.Type == FishingPattern.FishingCritType.Good)
                    {
                        Instance.successes++;
                    }
                    else
                    {
                        // Setting fails straight to maxFails makes CheckForEndState below end the
                        // game as Lose.
                        Instance.fails = Instance.maxFails;
                    }

                    Instance.attemptMade = true;
                    OnFishingCritResult(Instance.currentCrit.Type);
                }
                else if(Time.time > leniencyInputEnd)
                {
                    OnFishingCritResult(FishingPattern.FishingCritType.Bad);
                    Instance.fails++;
                }
                else
                {
                    leniencyInputEnd = 0;
                }
                    
                // Reaching maxFails switches to Lose here, which ends the PlayGame loop on its
                // next check.
                Instance.CheckForEndState();
            }
            else
            {
                // The hook counts only while the hook window is open and only once, and it
                // triggers the player's reel animation.
                if (Instance && !Instance.hooked && Instance.RelativeNormalTimeToInputWindow() == 0)
                {
                    Instance.hooked = true;
                    OnFishingCritResult(FishingPattern.FishingCritType.Good);
                    Player.Instance.animator.SetTrigger("Reel In");
                }
            }
        }
        
        /// <summary>
        /// Logs a warning whenever no controller exists, so each guarded static call reports a
        /// missing controller.
        /// </summary>
        public static bool HasInstance()
        {
            if (!Instance)
            {
                Debug.LogWarning("No Fishing Controller in scene");
            }
            return Instance;
        }

        
        private void ResetScore()
        {
            hooked = false;
            _currentPatternStep = -1;
            fails = 0;
            successes = 0;
            spawnCrits = 0;
            perfectWin = false;
        }

        private System.Collections.IEnumerator PlayGame()
        {
            float wait = (float)UnityEngine.Random.Range(WAIT_TIME.x, WAIT_TIME.y);
            yield return new WaitForSeconds(wait);

            FishingRod.ActiveRod.TugLine(.5f);

            yield return new WaitForSeconds(HOOK_DELAY);

            // The hook window is timed from now, not from miniGameStartTime, and stays open 0.57 s
            // including leniency.
            windowStart = Time.time;
            windowEnd = windowStart + CRIT_INPUT_WINDOW;
            OnIndicateFishingCrit(FishingPattern.FishingCritType.Good);

            while (RelativeNormalTimeToInputWindow() < 1 && !hooked)
            {
                yield return null;
            }

            // A missed hook restarts the round: Setup resets the score and state, a new random
            // pattern is picked from the same zone, and a fresh PlayGame starts.
            if (!hooked)
            {
                OnFishingCritResult(FishingPattern.FishingCritType.Bad);
                Setup();
                SetFishingZone(ActiveZone);
                StartGame(ActiveZone);
                yield break;
            }

            // Crit times are offsets from this moment, so every later window is placed relative to
            // the hook.
            miniGameStartTime = Time.time;
            SetUpNextWindow();
            GameState = MinigameState.Active;
            // The loop ends when the pattern runs out or a fail changes GameState to Lose.
            while (GameState == MinigameState.Active && CurrentPatternStep != -1)
            {
                currentRelativeTime = RelativeNormalTimeToInputWindow();
                if (currentRelativeTime != lastRelativeTime)
                {
                    // Fires only on the frame the window opens.
                    if (currentRelativeTime == 0)
                    {
                        OnIndicateFishingCrit(CurrentCrit.Type);
                    }
                }
                
                StepThroughPattern();

                lastRelativeTime = currentRelativeTime;
                yield return null;
            }
            
            // ProcessResults must run before End because Win reads fishZone, which End clears.
            CheckForEndState();
            ProcessResults();
            End();
        }
        
        /// <summary>
        /// Moves on only once the current window has passed; with step -1 it sets up the first
        /// window directly.
        /// </summary>
        private void StepThroughPattern()
        {
            if (CurrentPatternStep > -1)
            {
                if (RelativeNormalTimeToInputWindow() < 1)
                {
                    return;
                }
                
                CheckForLateInput();
            }

            attemptMade = false;

            SetUpNextWindow();
        }

        /// <summary>
        /// A crit of any type but Bad that passes with no press costs one fail, reports Miss and
        /// opens the leniency period for one stray press.
        /// </summary>
        private void CheckForLateInput()
        {
            if (RelativeNormalTimeToInputWindow() == 1)
            {
                if (!attemptMade && (RelativeNormalTimeToInputWindow() == 1 && Instance.currentCrit.Type != FishingPattern.FishingCritType.Bad))
                {
                    fails++;
                    CheckForEndState();
                    leniencyInputEnd = Time.time + LATE_INPUT_LENIENCY;
                    OnFishingCritResult(FishingPattern.FishingCritType.Miss);
                }
            }
        }

        private void SetUpNextWindow()
        {
            // GetNextCrit advances _currentPatternStep in place.
            currentCrit = Pattern.GetNextCrit(ref _currentPatternStep);
            
            if (CurrentPatternStep == -1)
            {
                return;
            }

            // Random.Range(0, 101) returns 0 to 100, so a crit with Probability 70 is kept on 71
            // of 101 rolls; otherwise it is skipped by recursing to the next one.
            if (UnityEngine.Random.Range(0, 101) > currentCrit.Probability)
            {
                SetUpNextWindow();
                return;
            }

            // Example: a crit at 3 s after a hook at t = 20 is open from 23 to 23.5, or 23.57 with
            // leniency.
            windowStart = miniGameStartTime + currentCrit.Time;
            windowEnd = windowStart + CRIT_INPUT_WINDOW;

            if (currentCrit is { Type: FishingPattern.FishingCritType.Good })
            {
                spawnCrits++;
            }
        }
        
        /// <summary>
        /// Returns -1 before the window, 0 inside it and 1 after; it reads the singleton's window
        /// fields rather than this instance's.
        /// </summary>
        public int RelativeNormalTimeToInputWindow()
        {
            if (!HasInstance() || Time.time < Instance.windowStart)
            {
                return -1;
            }

            if (Time.time < Instance.windowEnd + INPUT_LENIENCY)
            {
                return 0;
            }

            return 1;
        }
        
        
        public void Win()
        {
            // Reward index 1 for a perfect win, 0 otherwise.
            var index = Instance.perfectWin ? 1 : 0;
            var reward = Instance.patternRewardGroup.GetReward(index);

            Player_ResourceManager.Instance.AddResource(reward, 1, true);
            
            SoundManager.Play(winJingle);
            
            if (reward.itemProfile != null && reward.itemProfile.itemSet == ItemSet.FishRaw)
            {
                EventHandler.OnAddStat("Total Fish Caught", 1);
                EventHandler.OnAddStat(reward.itemName.ToString(), 1, StatsManager._instance.FishPrefix);
                EventHandler.OnAddStat(null, 1, StatsManager._instance.EachFishCaughtPrefix);
            }
             
            Instance.fishZone.ReduceAvailableFish();
        }

        public void Lose()
        {
            SoundManager.Play(loseJingle);
        }
        
        /// <summary>
        /// The Win check runs only when the Lose check does not apply, so if the pattern is
        /// exhausted on the same call the state ends as Lose.
        /// </summary>
        private void CheckForEndState()
        {
            if (Instance.fails >= Instance.maxFails)
            {
                GameState = MinigameState.Lose;
            }
            else if (CurrentPatternStep == -1)
            {
                // Perfect means every spawned Good crit was hit and no fail was counted.
                perfectWin = successes == spawnCrits && fails == 0;
                GameState = MinigameState.Win;
            }
        }
        
        private void ProcessResults()
        {
            if (GameState == MinigameState.Win)
            {
                Win();
                return;
            }

            if (GameState == MinigameState.Lose)
            {
                Lose();
            }
        }

        /// <summary>
        /// Any player state other than Fishing cancels a running game, unless it has already ended.
        /// </summary>
        private void OnPlayerStateChange(States from, States to)
        {
            if (InEndState || to == States.Fishing)
            {
                return;
            }
            
            Cancel();
        }
    }
}
