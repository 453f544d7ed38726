/*
 * Runs a looping shop carousel in which five fixed UI slots show the selected item and two
 * neighbours on each side, wrapping around the item list. Dragging, clicking and the inertia in
 * Update all move currentOffset. UpdateLayout folds that offset back within half an interval,
 * stepping LastSelectedItemIndex and refreshing textures at each crossing. A free roll spins to a
 * randomly chosen item and, when it is a locked one the player can afford, charges the price and
 * unlocks it. Focus tweens are tagged with this object, so changing ScreenState stops them.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class ShopManager : MonoBehaviour
{
	/// <summary>
	/// One carousel slot, wrapping the fade group, transform and image that the tweens and the
	/// layout act on.
	/// </summary>
	[System.Serializable]
	public class BufferElement
	{
		public CanvasGroup alphaGroup;
		public RectTransform rt;
		public RawImage rawImage;
		public Tweener DOFade(float endValue, float time)
		{
			return alphaGroup.DOFade(endValue, time);
		}
		public Tweener DOScale(float scale, float time)
		{
			return rt.DOScale(scale, time);
		}
		public Tweener DOPosY(float y, float time)
		{
			return rt.DOAnchorPosY(y, time);
		}
		public void SetTransform(float scale, float y)
		{
			rt.localScale = scale * Vector3.one;
			rt.anchoredPosition = rt.anchoredPosition.X(y);
		}
		public void SetTexture(Texture texture, bool isLocked)
		{
			rawImage.texture = texture;
			// Locked items are tinted black; unlocked ones use white, which leaves the texture's
			// own colours unchanged.
			rawImage.color = isLocked ? Color.black : Color.white;
		}
	}
	[Header("Main")]
	public RectTransform rouletteCenter;
	public RectTransform touchRef;
	public Button playButton;
	public GameObject[] enoughCoinsShopButtons;
	public GameObject[] notEnoughCoinsShopButtons;
	public GameObject[] emptyCoinsShopButtons;
	public Text[] coinsShopTexts;
	[Header("Sounds")]
	public AudioComponent manualSwipeSound;
	public AudioComponent freeRollSound;
	public AudioComponent cantBuySound;
	public AudioComponent successBuySound;
	[Header("Buffer Elements")]
	public BufferElement eMinus2;
	public BufferElement eMinus1;
	public BufferElement eZero;
	public BufferElement ePlus1;
	public BufferElement ePlus2;
	[Header("State Exclusive Objects")]
	public List<ShopScreen.StateExclusiveSetup> stateExclusives;
	[Header("RectTransform Settings")]
	public float scaleDefault;
	public float scaleSelected;
	public float yDefault;
	public float ySelected;
	public float xInterval;
	public float xClickRange;
	[Header("Auto-Focus Settings")]
	public int inertiaBufferSize;
	public float normalInertiaDecaySpeed;
	public float minInertia;
	public float releaseFocusTime;
	public AnimationCurve releaseFocusEase;
	[Header("Free Roll Settings")]
	public float speedingTime;
	public float maxSpeed;
	public float freeRollingTime;
	public float slowingTime;
	public float lowSpeed;
	public float inertiaTime;
	[Header("Enhance Settings")]
	public float scaleEnhanced;
	public float yEnhanced;
	public float enhanceTime;
	public AnimationCurve enhanceEase;
	private static ShopManager m_instance;
	private BufferElement[] m_buffer;
	private BufferElement[] m_sideBuffer;
	private int[] m_itemIndices;
	private ShopScreen.ScreenState m_screenState;
	private int? m_lastSelectedItemIndex;
	private int? m_lastAppliedItemIndex;
	private int itemsUnlocked;
	private bool needFlipOffset;
	private float currentOffset;
	private float initialDragOffset;
	private Queue<float> manualOffsetsBuffer;
	private float normalInertia;
	private bool ignoreClicks;
	private int rollTargetIndex;
	private bool searchingRollTarget;
	private float rollSpeed;
	private bool needSelection;
	private bool needAutoFreeRoll;
	private bool needPlaySoundCantBuy;
	public static ShopManager Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = Object.FindObjectOfType<ShopManager>();
			}
			return m_instance;
		}
	}
	private List<ItemsData.Unit> Items => ItemsData.Instance.units;
	/// <summary>
	/// Order matters: index 2 is the centre slot eZero, matching the middle entry of ItemIndices,
	/// so ItemLinks pairs slots and items by position.
	/// </summary>
	private BufferElement[] Buffer
	{
		get
		{
			if (m_buffer == null)
			{
				m_buffer = new BufferElement[5] { eMinus2, eMinus1, eZero, ePlus1, ePlus2 };
			}
			return m_buffer;
		}
	}
	/// <summary>
	/// The four non-centre slots, faded out together during a purchase and faded back in by
	/// ToNormalState.
	/// </summary>
	private BufferElement[] SideBuffer
	{
		get
		{
			if (m_sideBuffer == null)
			{
				m_sideBuffer = new BufferElement[4] { eMinus2, eMinus1, ePlus1, ePlus2 };
			}
			return m_sideBuffer;
		}
	}
	/// <summary>
	/// Cached item index per slot, centred on the selection and wrapped around the list; with 10
	/// items and selection 0 it is {8, 9, 0, 1, 2}. Setting LastSelectedItemIndex clears the cache.
	/// </summary>
	private int[] ItemIndices
	{
		get
		{
			if (m_itemIndices == null)
			{
				int lastSelectedItemIndex = LastSelectedItemIndex;
				m_itemIndices = new int[5]
				{
					(lastSelectedItemIndex - 2 + Items.Count) % Items.Count,
					(lastSelectedItemIndex - 1 + Items.Count) % Items.Count,
					lastSelectedItemIndex,
					(lastSelectedItemIndex + 1) % Items.Count,
					(lastSelectedItemIndex + 2) % Items.Count
				};
			}
			return m_itemIndices;
		}
	}
	private IEnumerable<(BufferElement, int)> ItemLinks => Buffer.Zip(ItemIndices, (element, itemIndex) => (element, itemIndex));
	private ShopScreen.ScreenState ScreenState
	{
		get
		{
			return m_screenState;
		}
		// Every state change kills tweens whose id is this object and lets each state-exclusive
		// setup react to the new state.
		set
		{
			m_screenState = value;
			DOTween.Kill(this);
			stateExclusives.ForEach(x =>
			{
				x.CheckState(value);
			});
		}
	}
	private int LastSelectedItemIndex
	{
		get
		{
			// Until something selects an item, the selection falls back to the applied item.
			if (!m_lastSelectedItemIndex.HasValue)
			{
				m_lastSelectedItemIndex = LastAppliedItemIndex;
			}
			return m_lastSelectedItemIndex.Value;
		}
		set
		{
			if (m_lastSelectedItemIndex != value)
			{
				m_lastSelectedItemIndex = value;
				m_itemIndices = null;
			}
		}
	}
	public int LastAppliedItemIndex
	{
		get
		{
			// First read loads the saved index, defaulting to the position of the first unlocked
			// item; writes are persisted only when the value changes.
			if (!m_lastAppliedItemIndex.HasValue)
			{
				m_lastAppliedItemIndex = PlayerPrefsUtility.Get("Last_Applied_Item_Index", Items.IndexOf(Items.First(x => !x.IsLocked)));
			}
			return m_lastAppliedItemIndex.Value;
		}
		private set
		{
			if (m_lastAppliedItemIndex != value)
			{
				m_lastAppliedItemIndex = value;
				PlayerPrefsUtility.Set("Last_Applied_Item_Index", value);
			}
		}
	}
	private void UpdateTextures()
	{
		foreach (var (bufferElement, itemIndex) in ItemLinks)
		{
			bufferElement.SetTexture(Items[itemIndex].texture, Items[itemIndex].IsLocked);
		}
	}
	private void UpdateLayout()
	{
		// While flipping is on, each half-interval crossed moves the selection by one item, and
		// initialDragOffset shifts by the same amount so an ongoing drag continues without a jump.
		// With xInterval 100, an offset of -130 becomes -30 and the selection advances by one.
		if (needFlipOffset)
		{
			bool stepped = false;
			while (currentOffset < -xInterval / 2f)
			{
				currentOffset += xInterval;
				initialDragOffset -= xInterval;
				stepped = true;
				LastSelectedItemIndex = (LastSelectedItemIndex + 1) % Items.Count;
			}
			while (currentOffset > xInterval / 2f)
			{
				currentOffset -= xInterval;
				initialDragOffset += xInterval;
				stepped = true;
				LastSelectedItemIndex = (LastSelectedItemIndex - 1 + Items.Count) % Items.Count;
			}
			if (stepped)
			{
				UpdateTextures();
				if (ScreenState == ShopScreen.ScreenState.Normal)
				{
					manualSwipeSound.Execute();
				}
			}
		}
		rouletteCenter.anchoredPosition = rouletteCenter.anchoredPosition.Y(currentOffset);
		for (int i = 0; i < Buffer.Length; i++)
		{
			Buffer[i].SetTransform(scaleDefault, yDefault);
		}
		// t is 1 when the centre slot is exactly centred and 0 at half an interval away, blending
		// eZero between default and selected scale and height.
		if (needSelection)
		{
			float t = 1f - Mathf.Abs(currentOffset / (xInterval / 2f));
			eZero.SetTransform(Mathf.Lerp(scaleDefault, scaleSelected, t), Mathf.Lerp(yDefault, ySelected, t));
		}
	}
	private void Start()
	{
		// itemsUnlocked picks the next shop price; after this count, only unlock events raise it.
		manualOffsetsBuffer = new Queue<float>(inertiaBufferSize);
		itemsUnlocked = ItemsData.Instance.units.Count(x => !x.IsLocked);
		ItemsData.Instance.units.ForEach(x =>
		{
			x.OnSetLock += isLocked =>
			{
				itemsUnlocked += !isLocked ? 1 : 0;
			};
		});
	}
	private void Update()
	{
		// Normal-state inertia is added once per frame, not scaled by time, and decays toward zero
		// by normalInertiaDecaySpeed per second; once it falls to minInertia the carousel eases
		// back to centre.
		if (ScreenState == ShopScreen.ScreenState.Normal && Mathf.Abs(normalInertia) > minInertia)
		{
			currentOffset += normalInertia;
			if (normalInertia > 0f)
			{
				normalInertia -= normalInertiaDecaySpeed * Time.deltaTime;
			}
			else
			{
				normalInertia += normalInertiaDecaySpeed * Time.deltaTime;
			}
			UpdateLayout();
			if (Mathf.Abs(normalInertia) <= minInertia)
			{
				normalInertia = 0f;
				EndDragAutoFocus();
			}
		}
		else
		{
			// During a free roll the offset falls by rollSpeed per second, so the selection keeps
			// advancing until the target is reached after searching has been enabled.
			if (ScreenState != ShopScreen.ScreenState.FreeRoll || rollSpeed <= 0f)
			{
				return;
			}
			currentOffset -= rollSpeed * Time.deltaTime;
			UpdateLayout();
			if (!searchingRollTarget || LastSelectedItemIndex != rollTargetIndex)
			{
				return;
			}
			searchingRollTarget = false;
			// Flipping stops so the final ease back to zero cannot step the selection off the
			// target.
			needFlipOffset = false;
			// The target was drawn from locked items only when a purchase was possible, so a
			// locked target means a purchase.
			bool isPurchase = Items[rollTargetIndex].IsLocked;
			// Timeline: speed falls to zero over inertiaTime, then the offset eases to centre over
			// releaseFocusTime; for a purchase the side slots fade out from 0.5 s and eZero then
			// moves to the enhanced scale and height over enhanceTime.
			Sequence sequence = DOTween.Sequence();
			sequence.Insert(0f, DOTween.To(() => rollSpeed, x =>
			{
				rollSpeed = x;
			}, 0f, inertiaTime).SetEase(Ease.Linear));
			sequence.Insert(inertiaTime, DOTween.To(() => currentOffset, x =>
			{
				currentOffset = x;
				UpdateLayout();
			}, 0f, releaseFocusTime).SetEase(releaseFocusEase));
			if (isPurchase)
			{
				foreach (BufferElement bufferElement in SideBuffer)
				{
					sequence.Insert(0.5f, bufferElement.DOFade(0f, releaseFocusTime));
				}
				sequence.Insert(inertiaTime + releaseFocusTime, eZero.DOScale(scaleEnhanced, enhanceTime).SetEase(enhanceEase));
				sequence.Insert(inertiaTime + releaseFocusTime, eZero.DOPosY(yEnhanced, enhanceTime).SetEase(enhanceEase));
				sequence.InsertCallback(inertiaTime + releaseFocusTime + enhanceTime, () =>
				{
					ScreenState = ShopScreen.ScreenState.NewItem;
					// The price is read before the item is unlocked, so it uses the unlocked count
					// from before this purchase; DefineCoinsButtons runs only after the unlock.
					MoneyManager.Instance.RegisterChange(-BalanceData.Instance.shopPrices[itemsUnlocked - 1]);
					Items[rollTargetIndex].IsLocked = false;
					UpdateTextures();
					successBuySound.Execute();
					DefineCoinsButtons();
				});
			}
			else
			{
				sequence.InsertCallback(inertiaTime + releaseFocusTime, () =>
				{
					ToNormalState();
					cantBuySound.Execute();
				});
			}
		}
	}
	/// <summary>
	/// Shows exactly one button group: affordable, unaffordable, or no further purchases once the
	/// next price reaches shopPriceLimit. Prices are indexed by unlocked count minus one, so with 3
	/// unlocked items the next price is shopPrices[2]; at least one item must be unlocked. Texts
	/// are updated only while buying is possible.
	/// </summary>
	public void DefineCoinsButtons()
	{
		int price = BalanceData.Instance.shopPrices[itemsUnlocked - 1];
		bool canBuyMore = price < BalanceData.Instance.shopPriceLimit;
		bool enoughCoins = MoneyManager.Instance.Currency >= price;
		foreach (GameObject button in enoughCoinsShopButtons)
		{
			button.SetActive(canBuyMore && enoughCoins);
		}
		foreach (GameObject button in notEnoughCoinsShopButtons)
		{
			button.SetActive(canBuyMore && !enoughCoins);
		}
		foreach (GameObject button in emptyCoinsShopButtons)
		{
			button.SetActive(!canBuyMore);
		}
		if (!canBuyMore)
		{
			return;
		}
		foreach (Text text in coinsShopTexts)
		{
			text.text = price.ToString();
		}
	}
	public void SelectDefault()
	{
		// Flags left by TestAutoFreeRoll are consumed here: either a free roll starts instead of
		// normal selection, or the cant-buy sound plays once.
		if (needAutoFreeRoll)
		{
			needAutoFreeRoll = false;
			DoFreeRoll();
			return;
		}
		if (needPlaySoundCantBuy)
		{
			needPlaySoundCantBuy = false;
			cantBuySound.Execute();
		}
		// Returns the carousel to the applied item, centred and at rest.
		LastSelectedItemIndex = LastAppliedItemIndex;
		currentOffset = 0f;
		normalInertia = 0f;
		rollSpeed = 0f;
		needFlipOffset = true;
		needSelection = true;
		ScreenState = ShopScreen.ScreenState.Normal;
		playButton.interactable = true;
		UpdateTextures();
		UpdateLayout();
	}
	public void DoFreeRoll()
	{
		currentOffset = 0f;
		rollSpeed = 0f;
		needFlipOffset = true;
		needSelection = false;
		ScreenState = ShopScreen.ScreenState.FreeRoll;
		UpdateTextures();
		UpdateLayout();
		// rollNewStuff targets a random locked item when the player can afford the next one and
		// any remain; otherwise it targets a random unlocked item.
		bool enoughCoins = MoneyManager.Instance.Currency >= BalanceData.Instance.shopPrices[itemsUnlocked - 1];
		bool rollNewStuff = enoughCoins && Items.Any(x => x.IsLocked);
		rollTargetIndex = Items.IndexOf(Items.Where(x => rollNewStuff ? x.IsLocked : (!x.IsLocked)).OrderBy(_ => Random.value).First());
		searchingRollTarget = false;
		// With speedingTime 1, freeRollingTime 2 and slowingTime 1: eZero returns to default over
		// 0 to 0.2 s, speed rises to maxSpeed by 1.2 s, holds until 3.2 s, falls to lowSpeed by
		// 4.2 s, and target matching starts at 4.1 s; Update then keeps rolling at lowSpeed until
		// the target is selected.
		Sequence sequence = DOTween.Sequence();
		sequence.Insert(0f, eZero.DOScale(scaleDefault, 0.2f));
		sequence.Insert(0f, eZero.DOPosY(yDefault, 0.2f));
		sequence.InsertCallback(0.2f, () =>
		{
			freeRollSound.Execute();
		});
		sequence.Insert(0.2f, DOTween.To(() => rollSpeed, x =>
		{
			rollSpeed = x;
			UpdateLayout();
		}, maxSpeed, speedingTime).SetEase(Ease.Linear));
		sequence.Insert(0.2f + speedingTime + freeRollingTime, DOTween.To(() => rollSpeed, x =>
		{
			rollSpeed = x;
			UpdateLayout();
		}, lowSpeed, slowingTime).SetEase(Ease.Linear));
		sequence.InsertCallback(0.1f + speedingTime + freeRollingTime + slowingTime, () =>
		{
			searchingRollTarget = true;
		});
	}
	/// <summary>
	/// Restores the idle carousel after a roll: side slots fade back in and eZero returns to the
	/// selected scale and height.
	/// </summary>
	public void ToNormalState()
	{
		normalInertia = 0f;
		needFlipOffset = true;
		needSelection = true;
		ScreenState = ShopScreen.ScreenState.Normal;
		playButton.interactable = true;
		foreach (BufferElement bufferElement in SideBuffer)
		{
			bufferElement.DOFade(1f, 0.2f);
		}
		eZero.DOScale(scaleSelected, 0.2f);
		eZero.DOPosY(ySelected, 0.2f);
	}
	public void ApplySelected()
	{
		LastAppliedItemIndex = LastSelectedItemIndex;
	}
	/// <summary>
	/// Decides in advance what the next SelectDefault does: roll automatically if a purchase is
	/// possible, otherwise play the cant-buy sound.
	/// </summary>
	public void TestAutoFreeRoll()
	{
		needAutoFreeRoll = MoneyManager.Instance.Currency >= BalanceData.Instance.shopPrices[itemsUnlocked - 1] && Items.Any(x => x.IsLocked);
		if (!needAutoFreeRoll)
		{
			needPlaySoundCantBuy = true;
		}
	}
	public void ResolveBeginDrag(BaseEventData eventData)
	{
		playButton.interactable = false;
		// Clicks stay ignored from here until EndDragAutoFocus, so releasing a drag does not count
		// as a click.
		ignoreClicks = true;
		normalInertia = 0f;
		DOTween.Kill(this);
		// touchRef converts the pointer's screen position into the carousel's anchored x; the
		// stored difference keeps currentOffset continuous with where the drag begins.
		touchRef.position = UnityEngine.Input.mousePosition;
		initialDragOffset = touchRef.anchoredPosition.x - currentOffset;
		manualOffsetsBuffer.Clear();
		manualOffsetsBuffer.Enqueue(touchRef.anchoredPosition.x);
	}
	public void ResolveDrag(BaseEventData eventData)
	{
		touchRef.position = UnityEngine.Input.mousePosition;
		currentOffset = touchRef.anchoredPosition.x - initialDragOffset;
		// The queue keeps at most inertiaBufferSize recent pointer x samples for the release
		// velocity.
		while (manualOffsetsBuffer.Count + 1 > inertiaBufferSize)
		{
			manualOffsetsBuffer.Dequeue();
		}
		manualOffsetsBuffer.Enqueue(touchRef.anchoredPosition.x);
		UpdateLayout();
	}
	public void ResolveEndDrag(BaseEventData eventData)
	{
		if (manualOffsetsBuffer.Count == 0)
		{
			EndDragAutoFocus();
			return;
		}
		// Inertia is the mean step between consecutive samples: samples 10, 14 and 20 give steps 4
		// and 6, so inertia is 5 per frame. A slow release focuses at once; otherwise Update
		// carries the motion.
		float previous = manualOffsetsBuffer.Dequeue();
		List<float> deltas = new List<float>(inertiaBufferSize);
		while (manualOffsetsBuffer.Count > 0)
		{
			float current = manualOffsetsBuffer.Dequeue();
			deltas.Add(current - previous);
			previous = current;
		}
		normalInertia = deltas.Average();
		if (Mathf.Abs(normalInertia) < minInertia)
		{
			EndDragAutoFocus();
		}
	}
	private void EndDragAutoFocus()
	{
		// Play is allowed only when the settled item is unlocked; the ease to zero is tagged, so a
		// new drag or state change can stop it.
		playButton.interactable = !Items[LastSelectedItemIndex].IsLocked;
		ignoreClicks = false;
		DOTween.To(() => currentOffset, x =>
		{
			currentOffset = x;
			UpdateLayout();
		}, 0f, releaseFocusTime).SetEase(releaseFocusEase).SetId(this);
	}
	public void ResolveClick(BaseEventData eventData)
	{
		if (!ignoreClicks)
		{
			// Any running focus tween is completed first, so the offset starts from a settled
			// position.
			DOTween.Kill(this, complete: true);
			touchRef.position = UnityEngine.Input.mousePosition;
			float clickX = touchRef.anchoredPosition.x;
			// Clicks near the centre do nothing; a farther click sets the offset so UpdateLayout
			// steps toward the clicked slot. With xInterval 100, a click at x 110 gives offset
			// -110, one step forward and offset -10, which then eases to zero.
			if (Mathf.Abs(clickX) > xClickRange)
			{
				currentOffset = -clickX;
				UpdateLayout();
				playButton.interactable = !Items[LastSelectedItemIndex].IsLocked;
				DOTween.To(() => currentOffset, x =>
				{
					currentOffset = x;
					UpdateLayout();
				}, 0f, releaseFocusTime).SetEase(releaseFocusEase).SetId(this);
			}
		}
	}
}
