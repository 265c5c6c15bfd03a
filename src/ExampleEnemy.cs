public class ExampleEnemy { 
    /// <summary>
    /// Handlers are added here and never removed, so the static events keep this instance
    /// referenced.
    /// </summary>
    void Awake()
    {
        ExampleScript.RecordCheckPoint += RecordCheckPointInfo;  //When we subscribe to the method it will get called
        ExampleScript.LoadFromCheckPoint += LoadCheckPointInfo; //Subscribe to the delegate
    }

    void RecordCheckPointInfo()
    {
    }

    void LoadCheckPointInfo()
    {
    }
}
