/*
 * Sets a random local x between xMin and xMax on enable, then MoveToX shifts the object from that
 * origin by newX scaled by speedMod.
 */
using UnityEngine;
public class ParallaxPart : MonoBehaviour
{
	public float speedMod;
	public float xMin;
	public float xMax;
	private float xOrigin;
	private void OnEnable()
	{
		transform.localPosition = transform.localPosition.YZ(Random.Range(xMin, xMax));
		xOrigin = transform.localPosition.x;
	}
	public void MoveToX(float newX)
	{
		transform.localPosition = transform.localPosition.YZ(xOrigin + newX * speedMod);
	}
}
