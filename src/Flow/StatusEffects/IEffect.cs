using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// One running effect of a status: begun, applied every frame until it reports done, then ended.
    /// </summary>
    public interface IEffect
    {
        bool IsActive { get; }

        bool DestroyOnDeath { get; }

        string Name { get; }

        Sprite Icon { get; }

        bool Apply(float time);

        void OnBegin();

        void OnEnd();
    }
}
