/*
 * Once GetTarget supplies a target, each frame moves the local position a tenth of the remaining
 * distance toward it, so the motion slows as it nears.
 */
using UnityEngine;

public class duelLerpTo : MonoBehaviour
{
	private Vector2 target;

	private bool move;

	private void GetTarget(Vector2 position)
	{
		this.target = position;
		this.move = true;
	}

	private void Update()
	{
		if (this.move)
		{
			base.transform.localPosition = Vector2.Lerp(base.transform.localPosition, this.target, 0.1f);
		}
	}
}
