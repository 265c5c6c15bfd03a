// The game's own namespaces that some scripts import but that hold no types any more.

namespace Flow.Can
{
}

namespace Flow.Statue
{
}

namespace GarneZo.EnergyBolt
{
}
