namespace Minigame
{
    /// <summary>
    /// Minigame phase, sent to the Animator int "MinigameState"; EndSuccess, EndFail and Cancel name Win, Lose and Canceled.
    /// </summary>
    public enum MinigameState
    {
        Setup,
        Pregame,
        Active,
        Win,
        Lose,
        Canceled,
        EndSuccess = Win,
        EndFail = Lose,
        Cancel = Canceled
    }
}
