/// <summary>
/// Serializable pair of a command name and an input name, both empty by default.
/// </summary>
[System.Serializable]
public class InputNameCommandPair
{
    public string commandName = "";
    public string inputName = "";
}
