/*
 * Signal source that adds a lastState flag for subclasses and no behavior.
 */
namespace GarneZo.Logic
{

public class SimpleMechanism : SignalSource
{
    protected bool lastState = false;
}

}
