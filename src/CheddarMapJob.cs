/*
 * Reveals the map vertices near the player, running in parallel with one index per vertex. A
 * vertex whose alpha is below 1 and that lies inside the radius has its alpha raised to max(alpha,
 * 1 - squaredDistance/radius). That alpha is then written into an otherwise clear colour.
 */
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

public struct CheddarMapJob : IJobParallelFor
{
    public NativeArray<CheddarMapManager.VertsData> jobVertsData;
    public NativeArray<Color> jobVertsColors;
    public Vector2 playerPos2D;
    public float radius;

    private float _dist;
    private Color _col;

    public void Execute(int index)
    {
		CheddarMapManager.VertsData item = jobVertsData[index];
		Color itemCol = jobVertsColors[index];

		_col = Color.clear;
        if (item.alpha < 1)
        {
			_dist = Vector2.SqrMagnitude(item.pos - playerPos2D);
			// As a worked example, with a radius of 0.015 and a squared distance of 0.006, the new
			// alpha is 1 - 0.4 = 0.6. Any alpha that is already higher is kept, so a vertex never
			// loses reveal.
			if (_dist < radius)
			{
				item.UpdateVertAlpha(Mathf.Max(item.alpha, 1 - _dist / radius));
			}
		}
		// VertsData is a struct, so the changed copy has to be written back into the array.
		jobVertsData[index] = item;

		_col.a = jobVertsData[index].alpha;
		itemCol = _col;
		jobVertsColors[index] = itemCol;
	}
}
