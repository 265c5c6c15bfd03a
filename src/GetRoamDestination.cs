/*
 * Roam task that writes a random NavMesh point near the roam center into destination and then
 * ends.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;

[Category("Roam Behaviour"), Description("Pick a random spot within area")]
public class GetRoamDestination : ActionTask
{
    public BBParameter<RoamSettings> roamSettings;
    public BBParameter<Vector3> destination;

    protected override void OnExecute()
    {
        // Sampling uses unlimited distance over all areas; if it fails, destination keeps its old
        // value.
        if (NavMesh.SamplePosition(roamSettings.value.center + UnityEngine.Random.insideUnitSphere * roamSettings.value.radius, out var navHit, float.PositiveInfinity, NavMesh.AllAreas))
        {
            destination.value = navHit.position;
        }
        EndAction();
    }
}
