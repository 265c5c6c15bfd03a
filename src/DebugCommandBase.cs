/*
 * Holds a console command's id, description and syntax text. They are fixed at construction and
 * read-only afterward. The console matches typed text against ID, and subclasses add the action.
 */
using UnityEngine;

public class DebugCommandBase
{
    private string _commandID;
    private string _commandDescription;
    private string _commandFormat;

    public string ID { get { return _commandID; } }
    public string Description { get { return _commandDescription; } }
    public string Syntax { get { return _commandFormat; } }

    public DebugCommandBase(string id, string description, string syntax)
    {
        _commandID = id;
        _commandDescription = description;
        _commandFormat = syntax;
    }
}
