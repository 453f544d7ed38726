/*
 * Main menu screen, shown immediately at start: it pulses the tap text and enables its option
 * buttons one after another with a sound, and offers settings and no-ads popups, store links and a
 * full reset of saved data.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuScreen : ScreenManager
{
	[Header("Connections")]
	public CanvasGroup blur;

	public PopupAnimation settingsPopup;
	public PopupAnimation noAdsPopup;

	public string moreGamesUrl;

	[Header("Animation")]
	public Graphic tapText;

	public Button[] optionsButtons;

    public AudioComponent showOptionSound;

	void Start()
	{
		Show(true);
	}

	public void OpenSettings()
	{
		settingsPopup.Show();
	}

	public void OpenNoADS()
	{
		noAdsPopup.Show();
	}

	public void MoreGames()
	{
		Application.OpenURL(moreGamesUrl);
	}

	public void RateUs()
	{
		// The store page address is built from the running app's identifier.
		Application.OpenURL(string.Concat("https://play.google.com/store/apps/details?id=", Application.identifier));
	}

	public void TmpFullRestart()
	{
		// Wipes every saved preference and reloads scene 1, so the game restarts from empty saved
		// data.
		Resources.UnloadAsset(ItemsData.Instance);
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		SceneManager.LoadScene(1);
	}

	protected override void BeforeShow()
	{

		LevelController.Instance.LoadCurrentLevel();
		MoneyManager.Instance.UpdateFreeMoneyButtons();
		tapText.DOKill();
		// Killing tweens on tapText and the sequence tagged with this screen stops a previous
		// showing's pulse and button reveals before they restart.
		DOTween.Kill(this);
		blur.alpha = 1;
		tapText.color = Color.white.WithAlpha(0.5f);
		foreach (var item in optionsButtons)
		{
			item.interactable = false;
		}
	}


	protected override void AfterShow()
	{
		tapText.DOFade(1, 0.8f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);

		var seq = DOTween.Sequence();

		var time = 0f;

		void EnableOption(Button button)
		{
			if (button!=null)
			{
				button.interactable = true;
				showOptionSound.Execute();
			}
		}

		foreach (var button in optionsButtons)
		{
			if(button.gameObject.activeInHierarchy)
			{
				// Buttons inactive in the hierarchy are skipped and take no time slot: three
				// active buttons open at 0, 0.2 and 0.4 seconds, and the no-ads step follows at
				// 0.6.
				seq.InsertCallback(time, () => EnableOption(button));
				time += 0.2f;
			}
		}

		seq.InsertCallback(time,()=>{
				InAppSceneAgent.Instance.ShowNoAdsButtonAction=(buttonObj)=>EnableOption( buttonObj.GetComponentInChildren<Button>());
				InAppSceneAgent.Instance.UpdateElements();
		});

		// The id lets BeforeShow kill this sequence on the next showing.
		seq.SetId(this);
	}





	protected override void BeforeHide()
	{

	}

	protected override void AfterHide()
	{

	}
}
