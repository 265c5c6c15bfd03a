/// <summary>
/// Kind of planting spot; a plant only goes into a zone of its own kind. Lattice plots never dry.
/// </summary>
public enum PlantZoneType
{
    Ground,
    Lattice
}
