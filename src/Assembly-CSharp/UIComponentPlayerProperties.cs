/*
 * Drives the top bar that shows gem, runestone and gold amounts, plus one extra coin for some
 * tabs, and spawns pooled "added" effects. Start subscribes to notifications: property changes
 * refresh the amounts, opening a tab swaps which coin handler listens for property changes, and
 * cutscenes hide and show the bar. Initialize installs Getproperties as the NotificationCenter's
 * property-added callback. For gold, _goldPropertyLaunched and _stackedGoldAmount hold a
 * 0.15-second cooldown during which incoming gold only accumulates, and that total is added to the
 * next gold effect.
 */
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.UI;

public class UIComponentPlayerProperties : UIComponent {
	public Text TextSpecifiedProperty;
	public Text TextGemAmount;
	public Text TextRunestoneAmount;
	public Text TextGoldAmount;
	public Image SpecifiedProperty;
	public GameObject SpecifiedPropertyObjectSet;
	public Sprite AncientCoinImage;
	public Sprite HonorCoinImage;
	public Animator PropertyAnimator;
	public Transform GemPropertyEffectTarget;
	public Transform RunestonePropertyEffectTarget;
	public Transform GoldPropertyEffectTarget;

	/// <summary>
	/// True while the gold cooldown runs; during it, incoming gold is only added to the stack.
	/// </summary>
	private bool _goldPropertyLaunched;
	/// <summary>
	/// Gold received during the cooldown, carried into the next gold effect and then reset to zero.
	/// </summary>
	private double _stackedGoldAmount;

	/// <summary>
	/// Loaded from the bundle on the first Getproperties call and cached afterwards.
	/// </summary>
	private GoodsAddedEffect propertyAddEffectPrefab;
	#region Initialize
	protected override void Awake() {
		base.Awake();
	}
	protected override void Start() {
		base.Start();
		// All four amount texts use the language's number font.
		TextSpecifiedProperty.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
		TextGemAmount.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
		TextRunestoneAmount.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
		TextGoldAmount.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.PlayerProperty, UpdateByPlayerData);
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.GetGold, GetGoldAnimation);

		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.OpenQuestTab, SetTabAsUsingNoneSpecifiedProperty);
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.OpenPartyTab, SetTabAsUsingNoneSpecifiedProperty);
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.OpenHeroTab, SetTabAsUsingNoneSpecifiedProperty);
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.OpenDungeonTab, SetTabAsUsingAncientCoin);
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.OpenArtifcatTab, SetTabAsUsingAncientCoin);
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.OpenAdventureTab, SetTabAsUsingNoneSpecifiedProperty);
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.OpenShopTab, SetTabAsUsingNoneSpecifiedProperty);
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.OpenLeagueTab, SetTabAsUsinHonorCoin);

		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.CutsceneStarted, () => {
			gameObject.SetActive(false);
		});

		// Deactivating the object stops its coroutines, so WaitforInterval may never clear the
		// flag; it is cleared here instead.
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.CutsceneEnded, () => {
			_goldPropertyLaunched = false;
			gameObject.SetActive(true);
		});

		_goldPropertyLaunched = false;
		_stackedGoldAmount = 0d;
	}

	public override void Initialize() {
		base.Initialize();
		// A plain assignment, so it replaces whatever handler was set before rather than adding
		// one.
		Singleton.Normal<NotificationCenter>.Instance.OnPropertyAdded = Getproperties;
	}

	public override void OnEnter() {
		base.OnEnter();

	}

	public override void OnExit() {
		base.OnExit();
	}
	#endregion

	#region OnEnter
	public void UpdateByPlayerData() {
		TextGemAmount.text = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gem.ToString();
		TextRunestoneAmount.text = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.RuneStone.BigNumberToString();
		TextGoldAmount.text = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold.BigNumberToString();
	}
	public void GetGoldAnimation() {
		// The trigger is set only once the animator is initialized; otherwise the call does
		// nothing.
		if (PropertyAnimator.isInitialized) {
			PropertyAnimator.SetTrigger("SetGold");
		}

	}
	#endregion

	#region about Differenct Tabs
	public void SetTabAsUsingAncientCoin() {
		// Moves the property-change subscription from the honor coin text to the ancient coin
		// text.
		Singleton.Normal<NotificationCenter>.Instance.Delete(NotificationCenter.Subject.PlayerProperty, SetHonorCointext);
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.PlayerProperty, SetAncientCoinText);
		SpecifiedPropertyObjectSet.SetActive(true);
		// Icon and text are turned on only when they aren't already showing in the hierarchy.
		if (SpecifiedProperty.gameObject.activeInHierarchy == false) {
			SpecifiedProperty.gameObject.SetActive(true);
		}
		if (TextSpecifiedProperty.gameObject.activeInHierarchy == false) {
			TextSpecifiedProperty.gameObject.SetActive(true);
		}
		SpecifiedProperty.sprite = AncientCoinImage;
		// Fills in the amount at once, without waiting for the next property notification.
		TextSpecifiedProperty.text = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AncientCoin.BigNumberToString();

	}

	public void SetTabAsUsinHonorCoin() {
		Singleton.Normal<NotificationCenter>.Instance.Delete(NotificationCenter.Subject.PlayerProperty, SetAncientCoinText);
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.PlayerProperty, SetHonorCointext);

		SpecifiedPropertyObjectSet.SetActive(true);
		if (SpecifiedProperty.gameObject.activeInHierarchy == false) {
			SpecifiedProperty.gameObject.SetActive(true);
		}
		if (TextSpecifiedProperty.gameObject.activeInHierarchy == false) {
			TextSpecifiedProperty.gameObject.SetActive(true);
		}
		SpecifiedProperty.sprite = HonorCoinImage;
		TextSpecifiedProperty.text = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.HonorCoin.BigNumberToString();
		// Unlike the ancient coin tab, the honor tab also refreshes the three main amounts.
		UpdateByPlayerData();
	}

	public void SetTabAsUsingNoneSpecifiedProperty() {
		// Removes both coin handlers so property notifications stop writing to the hidden text.
		Singleton.Normal<NotificationCenter>.Instance.Delete(NotificationCenter.Subject.PlayerProperty, SetAncientCoinText);
		Singleton.Normal<NotificationCenter>.Instance.Delete(NotificationCenter.Subject.PlayerProperty, SetHonorCointext);
		SpecifiedProperty.gameObject.SetActive(false);
		TextSpecifiedProperty.gameObject.SetActive(false);

		SpecifiedPropertyObjectSet.gameObject.SetActive(false);
	}

	public void SetAncientCoinText() {
		TextSpecifiedProperty.text = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AncientCoin.BigNumberToString();
	}

	public void SetHonorCointext() {
		TextSpecifiedProperty.text = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.HonorCoin.BigNumberToString();
	}

	public void Getproperties(COST_TYPE type, double amount) {
		if (propertyAddEffectPrefab == null) {
			propertyAddEffectPrefab = Singleton.MonoBehaviour<BundleManager>.Instance.GetResource<GameObject>(BundleManager.BundleType.prefabs, "general", "goods_added").GetComponent<GoodsAddedEffect>();
		}
		switch (type) {
		case COST_TYPE.GEM:
			{
				// Gem and runestone spawn one effect per call, with no cooldown.
				GoodsAddedEffect effect = FreePoolManager.instance.ReuseByPrefab<GoodsAddedEffect>(propertyAddEffectPrefab.gameObject);
				effect.SpawnEffect(GemPropertyEffectTarget, new Color(109, 255, 255), amount);
			}
			break;
		case COST_TYPE.RUNE_STONE:
			{
				GoodsAddedEffect effect = FreePoolManager.instance.ReuseByPrefab<GoodsAddedEffect>(propertyAddEffectPrefab.gameObject);
				effect.SpawnEffect(RunestonePropertyEffectTarget, new Color(255, 121, 255), amount);
			}
			break;
		case COST_TYPE.GOLD:
			// Example: 100 gold spawns an effect for 100 and starts the cooldown; 30 and 20
			// arriving inside 0.15 s stack to 50; the next 10 after the cooldown spawns one effect
			// for 60. Stacked gold is shown only when another gold call arrives.
			if (_goldPropertyLaunched == false) {
				_stackedGoldAmount += amount;
				GoodsAddedEffect effect = FreePoolManager.instance.ReuseByPrefab<GoodsAddedEffect>(propertyAddEffectPrefab.gameObject);
				effect.SpawnEffect(GoldPropertyEffectTarget, Color.yellow, _stackedGoldAmount);
				_stackedGoldAmount = 0d;
				// The cooldown starts only while the object is active, because coroutines cannot
				// start on an inactive one; while inactive, every gold call spawns its own effect.
				if (gameObject.activeInHierarchy) {
					_goldPropertyLaunched = true;
					StartCoroutine(WaitforInterval());
				}
			} else {
				_stackedGoldAmount += amount;
			}

			// Other cost types fall through without any effect.
			break;
		}
	}

	private IEnumerator WaitforInterval() {
		yield return new WaitForSeconds(0.15f);
		// Ends the cooldown; any stacked gold waits for the next gold call.
		_goldPropertyLaunched = false;
	}
	#endregion
}
