/*
 * An empty class that declares no fields, methods or state.
 */
using UnityEngine;
using Stem;

public class ProjectileAttack
{

}
