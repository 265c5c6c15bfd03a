/*
 * Declares a MonoBehaviour with no members, so attaching it adds nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OldUIMenuBehaviour : MonoBehaviour
{
}
