/*
 * Applies one of two preset groups of Animator parameters, picked by a boolean state. Each group
 * holds bool, int and float values keyed by parameter name, plus trigger names.
 */
using System;
using UnityEngine;

namespace GarneZo.Logic
{
    public class AnimatorNodeHelper : MonoBehaviour
    {
        public Animator animator;
        public AnimationParameters OnActivate;
        public AnimationParameters OnDeactivate;

        public void TriggerAnimations(bool state)
        {
            if (state)
            {
                OnActivate.SetParamaters(animator);
            }
            else
                OnDeactivate.SetParamaters(animator);
        }
    }

    [Serializable]
    public class AnimationParameters
    {
        public AnimBoolDict bools = new AnimBoolDict();
        public AnimIntDict ints = new AnimIntDict();
        public AnimFloatDict floats = new AnimFloatDict();
        public string[] triggers = new string[0];

        public void SetParamaters(Animator a)
        {
            // Bools, ints and floats are all written before any trigger is set. Empty groups
            // change nothing.
            foreach (string s in bools.Keys)
            {
                a.SetBool(s, bools[s]);
            }
            foreach (string s in ints.Keys)
            {
                a.SetInteger(s, ints[s]);
            }
            foreach (string s in floats.Keys)
            {
                a.SetFloat(s, floats[s]);
            }
            foreach (string s in triggers)
            {
                a.SetTrigger(s);
            }
        }
    }

    [Serializable]
    public class AnimBoolDict : UnitySerializedDictionary<string, bool> { }

    [Serializable]
    public class AnimIntDict : UnitySerializedDictionary<string, int> { }

    [Serializable]
    public class AnimFloatDict : UnitySerializedDictionary<string, float> { }

}
