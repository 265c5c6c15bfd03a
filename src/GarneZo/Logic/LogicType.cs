namespace GarneZo.Logic
{
    /// <summary>
    /// Logic gate function; the number indexes LogicGates.logicFunctions.
    /// </summary>
    public enum LogicType
    {
        AND,
        OR,
        XOR,
        NAND,
        NOR,
        XNOR,
        NOT
    }
}
