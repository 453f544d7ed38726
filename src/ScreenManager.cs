/*
 * Base for screens that fade a CanvasGroup in and out, with static CurrentScreen and NextScreen
 * linking one screen's hide to the next one's show. Subclasses fill in the four Before/After hooks
 * and may delay showing through ReadyToShow. Input is enabled only after a fade-in completes and
 * is cut as soon as hiding starts.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public abstract class ScreenManager : MonoBehaviour
{
	[Header("General")]
	public CanvasGroup screenCanvasGroup;

	public float showTime;
	public float hideTime;

	public AudioComponent screenMusic;

	public CanvasGroup fadeOutAlphaGroup;

	protected void Awake()
    {
        screenCanvasGroup.alpha = 0;
        screenCanvasGroup.interactable = false;
        screenCanvasGroup.blocksRaycasts = false;
    }

	private IEnumerator ShowRoutine(bool immediate)
	{
		CurrentScreen = this;
		BeforeShow();
		// After BeforeShow has run, showing waits here each frame until the subclass allows it.
		yield return new WaitUntil(ReadyToShow);
		screenMusic?.Execute();
		screenCanvasGroup.DOFade(1, immediate ? 0 : showTime).SetEase(Ease.Linear).OnComplete(() =>
		{
			screenCanvasGroup.interactable = true;
			screenCanvasGroup.blocksRaycasts = true;
			AfterShow();
		});
	}

	protected virtual bool ReadyToShow()
	{
		return true;
	}

	protected void Show(bool immediate = false)
	{
		StartCoroutine(ShowRoutine(immediate));
	}

	protected void Hide(bool immediate = false)
	{
		BeforeHide();
		screenCanvasGroup.interactable = false;
		screenCanvasGroup.blocksRaycasts = false;
		// SetUpdate(true) keeps the fade running when the time scale is zero, so a screen hidden
		// while paused still reaches its next screen.
		screenCanvasGroup.DOFade(0, immediate ? 0 : hideTime).SetEase(Ease.Linear).SetUpdate(true).OnComplete(() =>
		{
            AfterHide();
            NextScreen.Show();
        });

        if(!immediate && fadeOutAlphaGroup != null)
        {
            var seq = DOTween.Sequence();
            // The overlay fades in over hideTime, then out over half that: with hideTime 0.4 it
            // peaks at 0.4 and clears at 0.6.
            seq.Insert(0, fadeOutAlphaGroup.DOFade(1, hideTime).SetEase(Ease.Linear));
            seq.Insert(hideTime, fadeOutAlphaGroup.DOFade(0, hideTime / 2f).SetEase(Ease.Linear));
        }
    }

    public void Transfer()
	{
		// Hide only starts a fade, and NextScreen is set right after; it is read when the fade
		// completes, so calling Transfer on the current screen shows that screen again.
		CurrentScreen?.Hide();
		NextScreen = this;
	}

	protected abstract void BeforeShow();
	protected abstract void AfterShow();
	protected abstract void BeforeHide();
	protected abstract void AfterHide();

	static ScreenManager CurrentScreen { get; set; }
	static ScreenManager NextScreen { get; set; }
}
