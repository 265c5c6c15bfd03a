public class ExampleEnemy { 
    /// <summary>
    /// Handlers are added here and removed in OnDestroy, so the static events do not keep this
    /// instance referenced.
    /// </summary>
    void Awake()
    {
        ExampleScript.RecordCheckPoint += RecordCheckPointInfo;  //When we subscribe to the method it will get called
        ExampleScript.LoadFromCheckPoint += LoadCheckPointInfo; //Subscribe to the delegate
    }

    void OnDestroy()
    {
        ExampleScript.RecordCheckPoint -= RecordCheckPointInfo;
        ExampleScript.LoadFromCheckPoint -= LoadCheckPointInfo;
    }

    void RecordCheckPointInfo()
    {
    }

    void LoadCheckPointInfo()
    {
    }
}
