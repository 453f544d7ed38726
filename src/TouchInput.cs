using UnityEngine;

public class TouchInput : MonoBehaviour
{
	private bool isTouched;
	private float touchStartX;
	private float dx;
	private float ddx;

	private void Start()
	{
		PlayerController.Instance.IsTouched = () => isTouched;
		PlayerController.Instance.GetTouchDX = () => dx;
		PlayerController.Instance.GetTouchDDX = () => ddx;
	}

	private void Update()
	{
		float lastDx = dx;
		if (Input.GetMouseButton(0))
		{
			if (!isTouched)
			{
				isTouched = true;
				touchStartX = Input.mousePosition.x;
			}
			// Positive while the finger is left of where it touched down; PlayerController negates
			// it, so a swipe right steers right.
			dx = Mathf.Clamp((touchStartX - Input.mousePosition.x) / Screen.width, -1f, 1f);
		}
		else
		{
			isTouched = false;
			dx = 0f;
		}
		ddx = isTouched ? dx - lastDx : 0f;
	}
}
