/*
 * Shows a message that fades in, holds and fades out. A new call cancels any running sequence and
 * starts over.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CustomToast : MonoBehaviour
{
	public CanvasGroup canvasGroup;
	public Text text;
	public float showTime = 0.8f;

	private float animaTime = 0.2f;
	private float disTimer;

	private void Start()
	{
		canvasGroup.alpha = 0f;
	}

	public void Show(string message)
	{
		// The sequence is tagged with this component's id, so this kill stops the previous toast
		// before its fade-out ends.
		DOTween.Kill(this);
		canvasGroup.alpha = 0f;
		text.text = message;
		var seq = DOTween.Sequence();
		// SetUpdate(true) runs the fades on unscaled time, so they still play while the game is
		// paused; with the defaults the toast lasts 0.2 + 0.8 + 0.2 = 1.2 seconds.
		seq.Append(canvasGroup.DOFade(1f, animaTime).SetUpdate(true));
		seq.AppendInterval(showTime);
		seq.Append(canvasGroup.DOFade(0f, animaTime).SetUpdate(true));
		seq.SetId(this);
	}
}
