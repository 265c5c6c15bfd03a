using UnityEngine;

public class ExampleScript
{
    public delegate void GenericDelegate();   //for checkpoints
    /// <summary>
    /// Static events, so subscribers stay attached until they remove themselves.
    /// </summary>
    public static event GenericDelegate RecordCheckPoint;  //Recordcheckpoint can be called by enemies and player
    public static event GenericDelegate LoadFromCheckPoint; //checkPoint can be called by enemies and player
    
    
    public static void OnRecordCheckPoint()
    {
        // Raising an event with no subscribers would throw, hence the null check.
        if (RecordCheckPoint != null)           //if there is person subscribed to the event
        {
            RecordCheckPoint();                 //let the subscribers record the checkpoint
        }
    }

    public static void OnLoadFromCheckPoint()
    {
        if(LoadFromCheckPoint != null)
        {
            LoadFromCheckPoint();
        }
    }
}
