/*
 * Empty MonoBehaviour that declares no fields, messages or methods.
 */
using UnityEngine;

public class Gather_BeachSpawnController : MonoBehaviour
{
}
