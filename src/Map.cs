/*
 * Holds data for a map: a save value, x and z coordinate ranges, and tile objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class Map 
{
	#region Variables

	public long saveData;
	public Vector2 xCords;
	public Vector2 zCords;
	public Transform tileListParent;

	List<GameObject> tileList;
	#endregion
	
}
