using System;
using DG.Tweening;
using UnityEngine;

public class PopupAnimation : MonoBehaviour
{
	public CanvasGroup canvasGroup;
	public float fadeTime = 0.2f;

	/// <summary>
	/// Called once after the next Hide ends, then cleared.
	/// </summary>
	public Action OnAfterHide;

	public void Show()
	{
		DOTween.Kill(this);
		gameObject.SetActive(true);
		canvasGroup.alpha = 0f;
		// Unscaled, so the popup opens while time is paused.
		canvasGroup.DOFade(1f, fadeTime).SetUpdate(true).SetId(this);
	}

	public void Hide()
	{
		DOTween.Kill(this);
		canvasGroup.DOFade(0f, fadeTime).SetUpdate(true).SetId(this).OnComplete(() =>
		{
			gameObject.SetActive(false);
			var action = OnAfterHide;
			OnAfterHide = null;
			action?.Invoke();
		});
	}
}
