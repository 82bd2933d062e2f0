/*
 * Runs the vehicle store modal: it loads store vehicles from the server and shows the first one.
 * On purchase it either buys a car or uses the one the player owns, then starts the car moving and
 * closes. Work is chained through coroutines; each server step waits for its request, then parses
 * the response with retry callbacks that restart that step. isInitiated gates purchase input, and
 * isCarBought decides on close whether the travel modal opens again. Start and OnDestroy register
 * and remove the cancel action and announce open and close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameAnalytics;

public class VehicleStoreModalScript : MonoBehaviour {
	public bool isInitiated = false;

	public Animator animator;
	GameObject loadingShadow;
	public StoreItemContainer container;
	/// <summary>
	/// Set only after a purchase succeeds or when the player already owns a car; read by
	/// WaitAndClose.
	/// </summary>
	bool isCarBought = false;

	void Start () {
		EventManager.onModalWindowOpen.Call(gameObject);
		GameManagersScript.AddCancelAction(CloseWindow);
		StartCoroutine(Init());
	}

	private void OnDestroy() {
		EventManager.onModalWindowClose.Call(gameObject);
		GameManagersScript.RemoveCancelAction(CloseWindow);
	}

	void Update () {
		
	}

	public IEnumerator Init() {
		// Renderers and the item stay hidden behind the loading shadow until InitFields has data
		// to show.
		GetComponent<ModalWindowBlocker>().SetChildRenderer(false);
		container.gameObject.SetActive(false);
		loadingShadow = LoadingShadow.CreateLoadingShadow();
		yield return StartCoroutine(GetStoreVehicleItems());
	}

	public void CloseWindow() {
		StartCoroutine(WaitAndClose());
	}
	
	IEnumerator GetStoreVehicleItems() {
		yield return StartCoroutine(ServerInteractionScript.GetStoreVehicles());
		List<UnityEngine.Events.UnityAction> actions = new List<UnityEngine.Events.UnityAction>();
		actions.Add(TryGetStoreVehicleItems);

		try {
			// A ServerInteractionException is only logged here. Any other error raises onError
			// with CloseWindow and the retry action, which reruns this whole fetch.
			ServerInteractionScript.DeserializeServerResponse(ServerResponceType.StoreVehicle, CloseWindow, actions);
			StartCoroutine(InitFields());
		} catch (ServerInteractionException exception) {
			DgLog.Log("[Modal Window] Error in GetStoreItems: " + exception);
		} catch (System.Exception e) {
			DgLog.Log("[Modal Window] Error in GetStoreItems: " + e.Message);
			EventManager.onError.Call(0, e.Message, CloseWindow, actions);
		}
	}

	IEnumerator InitFields() {
		var containerRectTransform = container.GetComponent<RectTransform>();
		containerRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
		containerRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
		containerRectTransform.localPosition = Vector2.zero;
		// Only the first store vehicle is shown and priced, so the list must hold at least one
		// entry.
		container.LoadItem(ServerInteractionScript.StoreVehicles[0], null);

		loadingShadow.GetComponent<LoadingShadow>().CloseLoadingShadow();
		GetComponent<ModalWindowBlocker>().SetChildRenderer(true);
		// The item pops up only after the window's open animation has run for its clip length.
		yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal_Store_Open"));

		Animator itemAnimator = container.GetComponent<Animator>();
		container.gameObject.SetActive(true);
		yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(itemAnimator, "Item_Container_Popup"));
		isInitiated = true;

		// With tutorials enabled, an object named TrainingCanvas must exist or this line throws.
		if (GameManagersScript.EnableTutorial && GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().isActive) {
			GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().OFF(false);
		}

		DgLog.Log("[Modal Window] vehicle store modal initiated");
	}
	
	/// <summary>
	/// Does nothing until InitFields has finished, nothing while a purchase is under way, and nothing
	/// again once WaitAndClose has started.
	/// </summary>
	public void BuyVehicle() {
		if (isInitiated) {
			// isInitiated is made true again only by InitFields or by the not-enough-coins branch
			// of BuyCar.
			isInitiated = false;
			StartCoroutine(CheckCarAndBuy());
		}
	}
	
	public void BuyItem(Vehicle item) {
		if (isInitiated) {
			isInitiated = false;
			StartCoroutine(CheckCarAndBuy());
		}
	}
		
	/// <summary>
	/// Both retry actions are offered: one repeats the car check, the other goes straight to the
	/// purchase step.
	/// </summary>
	IEnumerator CheckCarAndBuy() {
		yield return StartCoroutine(ServerInteractionScript.CheckCar());
		List<UnityEngine.Events.UnityAction> actions = new List<UnityEngine.Events.UnityAction>();
		actions.Add(TryCheckCarAndBuy);
		actions.Add(TryBuyCar);

		try {
			ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Car, GameManagersScript.ExitGame, actions);
			StartCoroutine(BuyCar());
		} catch (ServerInteractionException exception) {
			DgLog.Log("[Vehicle modal] Error in CheckCarAndBuy: " + exception.Message);
		} catch (System.Exception e) {
			DgLog.Log("[Vehicle modal] Error in CheckCarAndBuy: " + e.Message);
			EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, actions);
		}
	}

	IEnumerator BuyCar() {
		List<UnityEngine.Events.UnityAction> actions = new List<UnityEngine.Events.UnityAction>();
		actions.Add(TryBuyCar);

		// Without a car, the price check is strict. With 50 coins and a price of 50 the purchase
		// goes ahead; with 49 an info modal offers the hard coin store instead.
		if (!ServerInteractionScript.HasCar) {
			// purchase
			if (ServerInteractionScript.CurrentUser.HardCoin < ServerInteractionScript.StoreVehicles[0].Price) {
				Dictionary<ModalWindowsParameters, object> parameters = new Dictionary<ModalWindowsParameters, object>();
				parameters.Add(ModalWindowsParameters.Message, GameManagersScript.Localization.info_notEnoughGems);
				parameters.Add(ModalWindowsParameters.TryButtonText, GameManagersScript.Localization.commonModal_buyFood);
				UnityEngine.Events.UnityAction storeAction = () => ServerInteractionScript.GetStoreModal(ResourceType.HardCoin);
				parameters.Add(ModalWindowsParameters.TryAction, storeAction);
				ModalWindowsManager.CreateModalWindow(ModalWindowsType.InfoModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, parameters);
				// Reopens input so the player can try again after topping up.
				isInitiated = true;
			} else {
				yield return StartCoroutine(ServerInteractionScript.BuyCar());

				try {
					ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Purchase, GameManagersScript.ExitGame, actions);

					FindObjectOfType<TravelManagerScript>().StartCarMove();
					// Spending is recorded from the server's purchase cost, not the displayed
					// price.
					Analytics.SpentCurrency(CurrencyType.HardCoin, ServerInteractionScript.LastPurchase.Cost);
					Analytics.ShopBought(Analytics.BoughtItem.car.ToString(), 1);
					AnalyticsV2.Currency(AnalyticsV2.CurrencyType.HardCoin, ServerInteractionScript.LastPurchase.Cost);
					AnalyticsV2.Item(AnalyticsV2.ItemPurchasedEType.Car.ToString(), 1);
					isCarBought = true;
					CloseWindow();
				} catch (ServerInteractionException exception) {
					DgLog.Log("[Vehicle modal] Error in BuyCar: " + exception.Message);
				} catch (System.Exception e) {
					DgLog.Log("[Vehicle modal] Error in BuyCar: " + e.Message);
					EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, actions);
				}
			}
		} else {
			DgLog.Log("[Vehicle modal] User has a car");
			FindObjectOfType<TravelManagerScript>().StartCarMove();
			isCarBought = true;
			CloseWindow();
		}
	}

	void TryCheckCarAndBuy() {
		StartCoroutine(CheckCarAndBuy());
	}

	void TryBuyCar() {
		StartCoroutine(BuyCar());
	}

	IEnumerator WaitAndClose() {
		isInitiated = false;
		animator.Play("Modal Close");
		// If no clip is named "Modal Close", the wait is zero and the window closes immediately.
		yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Close"));
		// Without a car the player goes back to the travel modal.
		if (!isCarBought) {
			ModalWindowsManager.CreateModalWindow(ModalWindowsType.TravelModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform);
		}
		Destroy(gameObject);
	}

	void TryGetStoreVehicleItems() {
		StartCoroutine(GetStoreVehicleItems());
	}
}
