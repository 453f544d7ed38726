/*
 * Shop screen that refreshes free-money buttons, the default selection and coin buttons before
 * showing. It also holds a serializable setup that shows the objects and canvas groups tied to one
 * ScreenState and hides them for any other state.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class ShopScreen : ScreenManager
{
	protected override void BeforeShow()
	{
		MoneyManager.Instance.UpdateFreeMoneyButtons();
		ShopManager.Instance.SelectDefault();
        ShopManager.Instance.DefineCoinsButtons();
	}

	protected override void AfterShow()
	{

	}

	protected override void BeforeHide()
	{

	}

	protected override void AfterHide()
	{

	}

	[Serializable]
	public class StateExclusiveSetup
	{

		public const float ALPHA_FADE_TIME = 0.2f;

		public ScreenState state;

		public GameObject[] gameObjects;

		public CanvasGroup[] canvasGroups;

		public void CheckState(ScreenState state)
		{
			var isCurrent = this.state == state;
			foreach (var obj in gameObjects)
			{
				obj.SetActive(isCurrent);
			}
			// Killing with completion first finishes this setup's running fades, firing their
			// callbacks, before the new fades start.
			DOTween.Kill(this, true);
			foreach (var group in canvasGroups)
			{
				if (isCurrent)
				{
					group.DOFade(1, ALPHA_FADE_TIME).SetId(this).OnComplete(() =>
					{
						group.interactable = true;
						group.blocksRaycasts = true;
					});
				}
				else
				{
					// Input is cut at once when leaving a state but enabled only after the fade-in
					// completes.
					group.DOFade(0, ALPHA_FADE_TIME).SetId(this);
					group.interactable = false;
					group.blocksRaycasts = false;
				}
			}
		}
	}

	[Serializable]
	public enum ScreenState
	{
		Normal, FreeRoll, NewItem
	}
}
