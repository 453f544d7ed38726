/*
 * Base for components that size themselves to the screen. Start reads the first Canvas found for
 * its width-to-height ratio, then reads that canvas's CanvasScaler reference resolution, and then
 * calls the subclass's FitByRatio.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class SizeByCanvas : MonoBehaviour
{
	public float CanvasRatio { get; private set; }
    public Vector2 ReferenceResolution { get; private set; }

    private void Start()
	{
		var rectTransform = (RectTransform)FindObjectOfType<Canvas>().transform;
		// For example, a 1080 by 1920 canvas gives a ratio of 0.5625.
		CanvasRatio = rectTransform.sizeDelta.x / rectTransform.sizeDelta.y;
        ReferenceResolution = rectTransform.GetComponent<CanvasScaler>().referenceResolution;

		FitByRatio();
	}

	protected abstract void FitByRatio();
}
