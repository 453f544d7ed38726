/*
 * Drives the race screen: a countdown that gates player movement, a finish delay, a pause popup,
 * and a single "last chance" revive offered through a rewarded ad. Start subscribes to
 * PlayerController events and installs CanGo, which reads countdownTimer and finishTimer, while
 * Update advances those timers and the last-chance timer each frame. BeforeShow resets the
 * per-race state and AfterShow starts the real countdown. A loss after the revive has been used
 * reports analytics and calls Transfer.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameScreen : ScreenManager
{
	[Header("Connections")]
	public CanvasGroup blur;

	public PopupAnimation pausePopup;
	public PopupAnimation lastChancePopup;

	public Animator fingerHintAnimation;
	public Image fuelImage;

	[Header("Countdown")]
	public Animator countdownAnimation;
	public float countdownTimeTotal;
	public AudioComponent countdownBeepSound;
	public float[] countdownBeepThresholds;
	public AudioComponent countdownGoSound;
	public float countdownGoThreshold;

	[Header("Finish")]
	public Animator finishAnimation;
	public float finishTimeTotal;
	public UnityEvent OnFinish;

	[Header("Last Chance Settings")]
	public RectTransform heartRect;
	public Text lastChanceCountdown;
	public AudioComponent lastChanceSound;
	public AudioComponent missedChanceSound;
	public AudioComponent newLifeSound;
	public int lastChanceSeconds = 5;
	public float heartMinScale = 0.8f;

	float countdownTimer;
	float finishTimer;
	bool reachedFinish;
	Vector2 initialHeartSize;
	float m_lastChanceTimer;
	bool usedLastChance;
	bool playerHasAnyFuel;

	/// <summary>
	/// Setting the timer clamps it at zero and shows only its whole seconds, so 2.7 displays "2".
	/// </summary>
	float LastChanceTimer
	{
		get { return m_lastChanceTimer; }
		set
		{
			m_lastChanceTimer = Mathf.Max(0f, value);
			lastChanceCountdown.text = Mathf.FloorToInt(m_lastChanceTimer).ToString();
		}
	}

	public void OpenPause()
	{
		PlayerController.Instance.SetEngineSound(false);
		// A zero time scale also freezes the countdown, finish and last-chance timers, since
		// Update steps them by Time.deltaTime.
		Time.timeScale = 0f;
		pausePopup.Show();
	}

	public void HidePause(bool resume)
	{
		// Without resume the popup closes but time stays frozen; AfterHide restores the time scale
		// when the screen leaves.
		if (resume)
		{
			pausePopup.OnAfterHide = () =>
			{
				Time.timeScale = 1f;
				PlayerController.Instance.SetEngineSound(true);
			};
		}
		pausePopup.Hide();
	}

	void WinGame()
	{
		// The reachedFinish guard keeps repeated win events from restarting the finish delay.
		if (!reachedFinish)
		{
			reachedFinish = true;
			finishTimer = finishTimeTotal;
		}
	}

	void LoseGame()
	{
		PlayerController.Instance.Disable();
		// The revive is offered once per race; a loss after it has been used goes straight to the
		// loss handling.
		if (usedLastChance)
		{
			AdmobController.Instance.ShowEvent(AdmobController.AdsEvent.Lose);
			ReportReasonOfLossForAnalytics();
			Transfer();
			return;
		}
		// The extra 0.99 makes the display start on the full count: with 5 seconds the timer
		// starts at 5.99, shows "5", and runs out after about 5.99 seconds.
		LastChanceTimer = lastChanceSeconds + 0.99f;
		lastChancePopup.Show();
		lastChanceSound.Execute();
	}

	void MissLastChance()
	{
		lastChancePopup.Hide();
		lastChanceSound.Stop();
		missedChanceSound.Execute();
		AdmobController.Instance.ShowEvent(AdmobController.AdsEvent.Lose);
		ReportReasonOfLossForAnalytics();
		Transfer();
	}

	public void SkipLastChance()
	{
		// Flooring jumps to the start of the displayed second, e.g. 3.4 becomes 3.0; the offer is
		// dropped only when the timer was already under one second.
		if (LastChanceTimer > 0f)
		{
			LastChanceTimer = Mathf.FloorToInt(LastChanceTimer);
			if (LastChanceTimer <= 0f)
			{
				MissLastChance();
			}
		}
	}

	public void AcceptLastChance()
	{
		// Freezing time stops the last-chance countdown while the ad runs.
		Time.timeScale = 0f;
		RewardedAds.Instance.DirectCall(RewardedAds.AdsCase.ExtraLife, () =>
		{
			Time.timeScale = 1f;
		}, () =>
		{
			// Writing the field directly skips the setter, so the text keeps its last number while
			// the zero timer stops the countdown in Update.
			m_lastChanceTimer = 0f;
			lastChancePopup.Hide();
			// Marking the revive as used makes the next loss skip the offer.
			usedLastChance = true;
			PlayerController.Instance.Enable();
			lastChanceSound.Stop();
			newLifeSound.Execute();
		}, true);
	}

	void Start()
	{
		initialHeartSize = heartRect.sizeDelta;
		fingerHintAnimation.speed = 0.5f;

		PlayerController.Instance.OnTutorialSet += flag => fingerHintAnimation.gameObject.SetActive(flag);
		PlayerController.Instance.OnFuelFill += fillAmount =>
		{
			fuelImage.fillAmount = fillAmount;
			// Fill amounts at or below 0.005 count as an empty tank when the loss reason is
			// reported.
			playerHasAnyFuel = fillAmount > 0.005f;
		};
		PlayerController.Instance.OnWin += WinGame;
		PlayerController.Instance.OnLose += LoseGame;

		// The thresholds are set as fractions of the countdown and turned into seconds here, once:
		// with a 3-second countdown, 0.25 becomes 0.75 seconds remaining.
		countdownGoThreshold *= countdownTimeTotal;
		for (int i = 0; i < countdownBeepThresholds.Length; i++)
		{
			countdownBeepThresholds[i] *= countdownTimeTotal;
		}

		// The player may move only once the countdown reaches the go threshold and while
		// finishTimer is negative; WinGame makes it positive and it stops at zero, so movement
		// stays blocked after the finish.
		PlayerController.Instance.CanGo = () => countdownTimer <= countdownGoThreshold && finishTimer < 0f;
	}

	void Update()
	{
		if (countdownTimer > 0f)
		{
			float prevValue = countdownTimer;
			countdownTimer = Mathf.Max(0f, countdownTimer - Time.deltaTime);

			// A threshold counts as crossed when the timer lies on different sides of it before
			// and after this frame; several crossings in one frame still give a single beep.
			bool crossedBeep = countdownBeepThresholds.Any(x => (prevValue < x) != (countdownTimer < x));
			if (crossedBeep)
			{
				countdownBeepSound.Execute();
			}
			if ((prevValue < countdownGoThreshold) != (countdownTimer < countdownGoThreshold))
			{
				countdownGoSound.Execute();
			}
			// The blend runs from 0 at the start of the countdown to 1 when it ends.
			countdownAnimation.SetFloat("Blend", Mathf.Clamp01(1f - countdownTimer / countdownTimeTotal));
		}

		if (finishTimer > 0f)
		{
			finishTimer = Mathf.Max(0f, finishTimer - Time.deltaTime);
			finishAnimation.SetFloat("Blend", Mathf.Clamp01(1f - finishTimer / finishTimeTotal));
			// This branch runs once, because finishTimer stops at zero and the block needs it
			// above zero.
			if (finishTimer <= 0f)
			{
				AdmobController.Instance.ShowEvent(AdmobController.AdsEvent.Finish);
				OnFinish.Invoke();
			}
		}

		if (LastChanceTimer > 0f)
		{
			// The fractional part of the timer makes the heart pulse each second: near full size
			// at the top of a second, shrinking toward heartMinScale times its size, then snapping
			// back.
			heartRect.sizeDelta = Vector2.Lerp(initialHeartSize * heartMinScale, initialHeartSize, LastChanceTimer % 1f);
			LastChanceTimer -= Time.deltaTime;
			if (LastChanceTimer <= 0f)
			{
				MissLastChance();
			}
		}
	}

	void ReportReasonOfLossForAnalytics()
	{
		// Losing with fuel left is logged as OutLevel, with an empty tank as NoFuelLevel.
		var e = playerHasAnyFuel ? AnalyticsManager.Event.OutLevel : AnalyticsManager.Event.NoFuelLevel;
		AnalyticsManager.Instance.LogEvent(e, LevelController.Instance.CurrentLevelValue);
	}

	protected override void BeforeShow()
	{
		blur.alpha = 0f;
		Track.Instance.SpawnPickables();
		MoneyManager.Instance.ResetLevelCurrency();
		PlayerController.Instance.StartRace();
		// The large start value keeps CanGo false during the fade-in, as long as it stays above
		// countdownGoThreshold, until AfterShow sets the real countdown; the negative finishTimer
		// lets CanGo pass and keeps the finish branch idle.
		countdownTimer = 666f;
		finishTimer = -666f;
		reachedFinish = false;
		usedLastChance = false;
	}

	protected override void AfterShow()
	{
		countdownTimer = countdownTimeTotal;
	}

	protected override void BeforeHide()
	{
		// Zeroing the countdown stops its beeps and animation while the screen fades out.
		countdownTimer = 0f;
		PlayerController.Instance.AbortRace();
	}

	protected override void AfterHide()
	{
		// Restores time in case the screen was left while paused or during a revive ad.
		Time.timeScale = 1f;
	}
}
