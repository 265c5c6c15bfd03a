/// <summary>
/// Ladder climbing sub-state, sent to the Animator int m_ClimbState.
/// </summary>
public enum ClimbingState
{
    Anchoring,
    Climbing,
    DeAnchoring
}
