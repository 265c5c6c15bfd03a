/*
 * Gives circuit nodes a serialized input list, read as a new set that drops duplicates.
 */
using System.Collections.Generic;

namespace GarneZo.Logic
{

public abstract class ManyToMany : CircuitNode
{
    public List<CircuitNode> _inputs = new List<CircuitNode>();
    public override HashSet<CircuitNode> inputs { get { return new HashSet<CircuitNode>(_inputs); } }
}

}
