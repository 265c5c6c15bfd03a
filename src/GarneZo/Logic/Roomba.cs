/*
 * Base for components that hold a boolean signal and push it to Mechanism outputs. OutputSignal
 * sends the current Signal to every entry in trailerOutputs, and the editor gizmo draws a line to
 * each, green when on and red when off. ActiveOff subclasses start with the signal off, send it
 * once in Awake, and call Use every frame.
 */
using DG.Tweening;
using GarneZo.Logic;
using Stem;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace GarneZo.Logic
{
    public abstract class Roomba : MonoBehaviour, IInput
    {
        #region Variables
        [Header("Logic")]
        public Mechanism[] trailerOutputs;
        #endregion

        #region Interfaces
        [SerializeField] protected List<IOutput> _outputs = new List<IOutput>();
        [SerializeField] protected bool _signal;

        public bool Signal { get { return _signal; } set { _signal = value; } }
        public List<IOutput> Outputs { get { return _outputs; } set { _outputs = value; } }
        #endregion

        #region SFX
        [SerializeField]
        [SoundID] protected Stem.ID idle = Stem.ID.None;
        [SerializeField]
        [SoundID] protected Stem.ID toggleOn;
        [SerializeField]
        [SoundID] protected Stem.ID toggleOff;
        #endregion

        public abstract void Use();

        protected virtual void Awake()
        {
        }
        protected virtual void Start()
        {
        }
        protected virtual void OnEnable()
        {
        }
        protected virtual void OnDisable()
        {
        }

        public void OutputSignal()
        {
            // Every entry gets the same value, and entries must not be null.
            foreach (Mechanism trailerOutput in trailerOutputs)
                trailerOutput.ReadSignal(Signal);
        }

        public UnityEngine.Transform GetTransform()
        {
            return transform;
        }
        protected virtual void OnDrawGizmosSelected()
        {
            Gizmos.color = Signal ? Color.green : Color.red;

            foreach (Mechanism trailerOutput in trailerOutputs)
                Gizmos.DrawLine(transform.position, trailerOutput.transform.position);
        }
    }

    public abstract class ActiveOff : Roomba
    {
        protected override void Awake()
        {
            base.Awake();

            Signal = false;
            // Sends the off state during Awake, so linked mechanisms hear it before any Use call
            // from Update.
            OutputSignal();
        }
        protected virtual void Update()
        {
            Use();
        }
    }
}
