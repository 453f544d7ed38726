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
		// Only one globe is active at a time; the previous one stops following and is hidden.
		if (activeGlobe != null)
		{
			activeGlobe.follower.Kill();
			activeGlobe.gameObject.SetActive(value: false);
		}
		if (parallaxParts == null)
		{
			// Built once from direct children; a child without a ParallaxPart yields null and
			// would fail in OnFollow.
			parallaxParts = base.transform.Cast<Transform>().Select((Transform tr) => tr.GetComponent<ParallaxPart>())
				.ToList();
		}
		follower = base.gameObject.GetComponent<Follower>() ?? base.gameObject.AddComponent<Follower>();
		follower.SetTarget(skyCameraTr, Follower.Ignore.Rotation_X | Follower.Ignore.Rotation_Z);
		follower.SetOrder(1);
		follower.SetCallback(OnFollow);
		activeGlobe = this;
		activeGlobe.gameObject.SetActive(value: true);
	}
	private void OnFollow()
	{
		float num = 0f - base.transform.localEulerAngles.y;
		// Maps the yaw into -180..180 so the parallax does not jump at the wrap, then scales it by
		// 0.01. For example, a yaw of 30 gives -30, then -0.3.
		num = ((!(num > 180f)) ? ((!(num < -180f)) ? num : (num + 360f)) : (num - 360f));
		num *= 0.01f;
		parallaxParts.ForEach(delegate(ParallaxPart s)
		{
			s.MoveToX(num);
		});
	}
}
