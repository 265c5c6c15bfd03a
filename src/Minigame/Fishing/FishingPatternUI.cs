/*
 * Draws a marker on a timeline bar for each crit in the controller's current pattern, placed by
 * its share of the pattern's length. Markers are pooled: SetPattern hides them all, grows the pool
 * only when the pattern has more crits than markers exist, then places and shows the first
 * totalCrits of them. Each frame, Update moves the scrollbar with the controller's play time and
 * recolours the marker for the current step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Minigame.Fishing
{
    public class FishingPatternUI : MonoBehaviour
    {
        private Color GOOD_CRIT_COLOR = Color.green;
        private Color BAD_CRIT_COLOR = Color.red;
        private Color UNDECIDED_COLOR = Color.grey;
        public FishingPattern pattern => FishingController.Pattern;
        /// <summary>
        /// Without a holder the width is 0, so every marker sits at the holder's origin.
        /// </summary>
        private float holderWidth
        {
            get
            {
                if (!keyFrameHolder)
                    return 0f;

                return keyFrameHolder.sizeDelta.x;
            }
        }

        public List<PatternKeyFrame> keyFrames = new List<PatternKeyFrame>(0);

        [System.Serializable]
        public class PatternKeyFrame
        {
            public Image image;

            public float time;

            public float position;

            public PatternKeyFrame(Image i, float t = 0.0f, float p = 0.0f)
            {
                this.image = i;
                this.time = t;
                this.position = p;
            }
        }

        public Scrollbar scrollBar;

        public Image keyFrame;

        public RectTransform keyFrameHolder;

        public Text windowTime;

        public void SetPattern()
        {
            HideAllKeyFrames();
            MakeKeyFrames();
            SetUpKeyFrames();
        }

        private void MakeKeyFrames()
        {
            // The pool never shrinks. Extra markers stay hidden from HideAllKeyFrames.
            if(keyFrames.Count >= pattern.totalCrits)
                return;

            var keyFramesToMake = pattern.totalCrits - keyFrames.Count;

            for(int i = 0; i < keyFramesToMake; ++i)
            {
                var newKeyFrame = Instantiate(keyFrame, keyFrameHolder);
                newKeyFrame.gameObject.SetActive(false);
                keyFrames.Add(new PatternKeyFrame(newKeyFrame));
            }
        }

        private void SetUpKeyFrames()
        {
            for(int i = 0; i < pattern.totalCrits; ++i)
            {
                // The end of the timeline is the crit at index totalCrits-1 plus the input window.
                // For example, crits at 1, 2 and 4 with a window of 1 give maxTime 5. The crit at
                // 2 then maps to 0.4, and its marker sits 0.4 of the holder's width to the right.
                FishingPattern.FishingCrit latestCrit = pattern.Crits[pattern.totalCrits - 1];
                float maxTime = latestCrit.Time + FishingController.CRIT_INPUT_WINDOW;

                float time = Mathf.InverseLerp(0f, maxTime, pattern.Crits[i].Time);
                keyFrames[i].time = time;
                keyFrames[i].position = holderWidth * time;

                keyFrames[i].image.gameObject.SetActive(true);
                keyFrames[i].image.rectTransform.position = new Vector3(keyFrameHolder.transform.position.x + keyFrames[i].position, keyFrameHolder.transform.position.y, 0f);
                // Markers start grey and turn green or red only when their step becomes current.
                keyFrames[i].image.color = UNDECIDED_COLOR;
            }
        }

        private void HideAllKeyFrames()
        {
            foreach(var f in keyFrames)
                f.image.gameObject.SetActive(false);
        }

        public void Update()
        {
            SetTimelineUI();

            // A step of -1 means no crit has been reached yet. It must be skipped because it would
            // index outside keyFrames.
            if(FishingController.CurrentCrit != null && FishingController.CurrentPatternStep > -1)
            {
                SetKeyFrameColour();
                windowTime.text = FishingController.CurrentRelativeTime.ToString();
            }
        }

        private void SetTimelineUI()
        {
            // Setup and Pregame pin the bar to the start. Any other state leaves the bar where it
            // last was.
            if(FishingController.GameState == MinigameState.Setup || FishingController.GameState == MinigameState.Pregame)
            {
                scrollBar.value = 0f;
                return;
            }
            else if(FishingController.GameState == MinigameState.Active)
            {
                scrollBar.value = FishingController.PlayTime;
            }
        }

        /// <summary>
        /// Marker index follows crit index. A Good crit turns green and any other type turns
        /// red.
        /// </summary>
        private void SetKeyFrameColour()
        {
            if(FishingController.CurrentCrit.Type == FishingPattern.FishingCritType.Good)
                keyFrames[FishingController.CurrentPatternStep].image.color = GOOD_CRIT_COLOR;
            else
                keyFrames[FishingController.CurrentPatternStep].image.color = BAD_CRIT_COLOR;
        }
    }
}
