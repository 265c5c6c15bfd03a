/*
 * A plain data holder for a name, a list of enemy transforms and an integer limit.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleCircle
{
    public string name = "Cirlce";
    public List<Transform> enemies;
    public int limit = 5;
}
