// Stand-in for NodeCanvas (NodeCanvas.BehaviourTrees): the behaviour tree asset and its owner; trees do not run here.
using UnityEngine;

namespace NodeCanvas.BehaviourTrees
{
    /// <summary>A behaviour tree asset.</summary>
    public class BehaviourTree : ScriptableObject
    {
    }

    /// <summary>Runs a behaviour tree on its GameObject in the real package; here it only holds the tree.</summary>
    public class BehaviourTreeOwner : MonoBehaviour
    {
        public BehaviourTree graph;
    }
}
