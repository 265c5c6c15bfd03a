/*
 * Adds each agent to a shared static list on start and gives it an avoidance priority equal to the
 * list's size at that moment.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class TestNavMesh_AI : MonoBehaviour
{
    public static List<TestNavMesh_AI> enemies = new List<TestNavMesh_AI>();

    [Header("References")]
    public Transform target;

    [Header("Component")]
    public NavMeshAgent agent;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        enemies.Add(this);
        // The first agent to start gets priority 1, the second gets 2, and so on.
        agent.avoidancePriority = enemies.Count;
    }
}
