/*
 * Awards coins for time the app spent closed or out of focus. The last-online time is stored in
 * SaveData.CURRENT_TIME through UnbiasedTime when focus is lost and on quit. CheckOfflineEarnings
 * compares that time with now, either once after loading finishes or shortly after focus returns.
 * A panel shows the amount; an ad can double it, and closing the panel drops it as gold units.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DoozyUI;



/// <summary>
/// this manager handles behaviours when game is opened & closed.
/// 
/// if game was closed for a period, 
/// this manager will calculate player's offline earnings.
/// </summary>

public class OfflineManager : DLSingleton<OfflineManager> 
{
    public Text coinAmountText;

    public Button doubleCoinButton;
    public Button closeButton;

    public UIElement offlineEarningPanel;
    public UIElement waitingForIAP_Panel;
 

    private uint coinAmountValue = 0;
    private bool gameIsOpen = false;

    void Start () 
	{
		// Initial saveData if this is the first time to run unity
		if (LoadUnbiasedTime ().ToBinary () == 0)
		{
			SaveUnbiasedTime ();
		}
	}
	void OnEnable()
	{
		closeButton.onClick.AddListener(OnClickCloseButton);
	}

	void OnDisable()
	{
		closeButton.onClick.RemoveListener(OnClickCloseButton);
	}

    private void OnApplicationFocus(bool focusStatus)
    {
        // Regaining focus shows a waiting layer, which CheckOfflineEarnings hides, and checks
        // after 0.1 s regardless of Time.timeScale.
        if (focusStatus)
        {
            UICaller.SHOW_WAITING_LAYER();
            DOVirtual.DelayedCall(0.1f, () =>
            {
                CheckOfflineEarnings();
            }).SetUpdate(true);
        }
        else
            SaveUnbiasedTime();
    }

	void Update()
	{
		// gameIsOpen makes this run only once, on the first frame after loading completes.
		if(!gameIsOpen &&  DLSingleton<GameManager>.Instance.GameIsLoadCompleted)
		{
			gameIsOpen = true;
			CheckOfflineEarnings();
		}
	}

    private void OnApplicationQuit()
	{
		SaveUnbiasedTime ();
	}

	DateTime LoadUnbiasedTime()
	{
        return DateTime.FromBinary(SaveData.CURRENT_TIME.VALUE);
        
    }

	public void SaveUnbiasedTime()
	{
		SaveData.CURRENT_TIME.VALUE = UnbiasedTime.Instance.Now().ToBinary();
	}

	/// <summary>
	/// The early returns skip the save at the end, so the offline span keeps growing until a check
	/// gets through.
	/// </summary>
	void CheckOfflineEarnings()
	{
        UICaller.HIDE_WAITING_LAYER();

        if (offlineEarningPanel.isVisible)
            return;

        if (waitingForIAP_Panel.isVisible)
            return;


        if (!DLSingleton<GameManager>.Instance.GameIsLoadCompleted)
        {
            return;
        }
		
        DateTime lastOnLineTime = LoadUnbiasedTime();
		TimeSpan timeDifference = UnbiasedTime.Instance.Now() - lastOnLineTime;
       
        // Only gaps longer than one minute pay, and the uint cast truncates minutes, so 90.7
        // minutes pays for 90.
        if (timeDifference.TotalMinutes > 1)
		{
			coinAmountValue = GameSettings.GET_OFFLINE_EARNING_COIN((uint)timeDifference.TotalMinutes, GameSettings.OfflineEarningType.Offline);
			if (coinAmountValue > 0)
			{
                UnityEngine.Debug.Log("FENDAVEX +++++ Show Offline Earnings.");
                UICaller.SHOW_OFFLINE_EARNINGS();

                coinAmountText.text = DLUtils.ConvertIntToString(coinAmountValue, 2);
                // The text is rewritten four times, 0.05 s apart.
                DOVirtual.DelayedCall(0.05f, () =>
                {
					coinAmountText.text = DLUtils.ConvertIntToString(coinAmountValue, 2);
                }).SetLoops(4);

            }
		}

        SaveUnbiasedTime();

    }


	/// <summary>
	/// Doubles the amount at once and animates the displayed number up to it over 2 s, ignoring
	/// time scale; the button is disabled first.
	/// </summary>
	public void WatchAdFinished()
	{
		Debug.Log ("FENDAVEX +++++ AD PlayFinished: DoubleCoin");

		doubleCoinButton.interactable = false;

		uint tmpValue = coinAmountValue;
		coinAmountValue *= 2;

		DOTween.To(()=> tmpValue, x=> tmpValue = x, coinAmountValue, 2f).SetUpdate(true).SetEase(Ease.OutSine)
			.OnUpdate(()=>{ coinAmountText.text = DLUtils.ConvertIntToString(tmpValue, 2); });

	}

	void OnClickCloseButton()
	{
		// The stored amount is dropped in 10–24 batches, since the integer Range excludes 25.
		DropGold(UnityEngine.Random.Range(10, 25), coinAmountValue);

		UICaller.HIDE_OFFLINE_EARNINGS();
		UIManager.PlaySound ("Click");
	}
		
	/// <summary>
	/// Splits coinAmount over at most dropCount units. While more coins remain than steps left,
	/// each step takes a random share from GetRandomCount; otherwise it takes everything. The loop
	/// stops once nothing remains, so 3 coins over 10 drops all go into the first unit.
	/// </summary>
	public void DropGold(int dropCount, uint coinAmount)
	{
		Vector3 originPosition = 
			new Vector3(
				UnityEngine.Random.Range(100f, Screen.width-100f), 
				UnityEngine.Random.Range(Screen.height +100f, Screen.height+600f), 
				0);

		originPosition = UnityEngine.Camera.main.ScreenToWorldPoint (originPosition);

		originPosition = new Vector3 (originPosition.x, originPosition.y, 0);

		for (int i = 0; i < dropCount; i++)
		{
			
			uint coinValue = 0;
			if (coinAmount >  Convert.ToUInt32(dropCount-i )-1)
				coinValue = GetRandomCount(coinAmount, Convert.ToUInt32(dropCount-i ));
			else
				coinValue = coinAmount;
			
			coinAmount -= coinValue;
			if (coinValue > 0)
			{
				// Gold lands 10 units above turret container 1, 2 or 3, since Range(1, 4) excludes
				// 4.
				Vector3 position = DLSingleton<GameManager>.Instance.CubeManager.ContainerOnTurretList [UnityEngine.Random.Range (1, 4)].transform.position;
				position = new Vector3 (position.x, position.y + 10f, position.z);

				float delayTime = UnityEngine.Random.Range (2.5f, 5f);
				DLSingleton<GameManager>.Instance.AddGoldUnit(coinValue, GameSettings.GOLD_SIZE_VALUE_SMALL, position, delayTime, 0);
			}
			if (coinAmount <= 0)
			{
				break;
			}
		}
	}

	/// <summary>
	/// The last step returns the whole remainder. Otherwise the result is a float between 1 and 1.5
	/// × the average, truncated; a total of 100 over 4 gives an average of 25 and a value from 1 to
	/// 37.
	/// </summary>
	uint GetRandomCount(uint totalValue, uint num)
	{
		if (num == 1)
		{
			return totalValue;
		}
		
		uint average = totalValue/num;
        
		return (uint)(UnityEngine.Random.Range(1f, average + average/2));
	}



}
