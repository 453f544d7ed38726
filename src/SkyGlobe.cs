/*
 * Keeps a single sky globe active, following the sky camera with X and Z rotation ignored.
 * Activating one deactivates the previous one. Each follow callback turns the globe's yaw into a
 * parallax offset for its child parts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class SkyGlobe : MonoBehaviour
{
	private static SkyGlobe activeGlobe;
	public Transform skyCameraTr;
	private List<ParallaxPart> parallaxParts;
	private Follower follower;
	public void Activate()
	{
		if (activeGlobe != null)
		{
			activeGlobe.follower.Kill();
			activeGlobe.gameObject.SetActive(false);
		}
		if (parallaxParts == null)
		{
			parallaxParts = transform.Cast<Transform>().Select(tr => tr.GetComponent<ParallaxPart>())
				.ToList();
		}
		follower = gameObject.GetComponent<Follower>() ?? gameObject.AddComponent<Follower>();
		follower.SetTarget(skyCameraTr, Follower.Ignore.Rotation_X | Follower.Ignore.Rotation_Z);
		follower.SetOrder(1);
		follower.SetCallback(OnFollow);
		activeGlobe = this;
		activeGlobe.gameObject.SetActive(true);
	}
	private void OnFollow()
	{
		float offset = -transform.localEulerAngles.y;
		// Yaw is wrapped into -180 to 180 and scaled down: 350 degrees gives -350, then 10, then
		// 0.1.
		offset = offset > 180f ? offset - 360f : offset < -180f ? offset + 360f : offset;
		offset *= 0.01f;
		parallaxParts.ForEach(part => part.MoveToX(offset));
	}
}
