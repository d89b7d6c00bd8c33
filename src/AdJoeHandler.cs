/*
 * Wraps the Adjoe SDK's ad-free offerwall. Init starts the SDK only when the release config
 * enables it and the app is not running in the editor, and a successful start immediately requests
 * the player's ad-free reward status. The answer lands in the static HasReachedDailyAdFreeReward,
 * which is set to false when the SDK is not initialized or the request fails with an exception.
 * CanShow repeats the editor, config and initialization checks before asking the SDK; Show opens
 * the offerwall without any checks.
 */
using System;
using io.adjoe.sdk;

public class AdJoeHandler
{
	/// <summary>
	/// Set from the SDK's reward response; stays false until a successful response reports
	/// otherwise.
	/// </summary>
	public static bool HasReachedDailyAdFreeReward = false;

	public static void Init()
	{
		if(!ReleaseConfig.UseAdJoe)
		{
			Storage.Log ("AdJoeHandler.Init: AdJoe disabled");
			return;
		}
		
		// no need to run ads on editor
		if(UnityEngine.Application.isEditor)
		{
			Storage.Log ("AdJoeHandler.Init: AdJoe doesn't run in the editor");
			return;
		}
		
		Adjoe.Init(ReleaseConfig.AdJoeKey, AdjoeInitialisationSuccess, AdjoeInitialisationError);
	}

	public static bool CanShow
	{
		get
		{
			// no need to run ads on editor
			if(UnityEngine.Application.isEditor)
			{
				Storage.Log ("AdJoeHandler.CanShow: AdJoe doesn't run in the editor");
				return false;
			}
			
			if(!ReleaseConfig.UseAdJoe)
			{
				Storage.Log ("AdJoeHandler.CanShow: AdJoe not used for this release");
				return false;
			}


			if(!Adjoe.IsInitialized())
			{
				Storage.Log ("AdJoeHandler.CanShow: Adjoe NOT initialized");
				return false;
			}

			bool r = Adjoe.CanShowAdFreeOfferwall();

			Storage.Log ("AdJoeHandler.CanShowAdFreeOfferwall: " + r);

			return r;
		}
	}



	public static void updateAdFreeRewardReached()
	{
		// no need to run ads on editor
		if(UnityEngine.Application.isEditor)
		{
			Storage.Log ("AdJoeHandler.updateAdFreeRewardReached: AdJoe doesn't run in the editor");
			return;
		}

		Storage.Log ("AdJoeHandler.updateAdFreeRewardReached: requesting...");

		if (Adjoe.IsInitialized())
		{
			Adjoe.RequestAdFreeRewards(AdjoeRewardSuccessListener, AdjoeRewardErrorListener);
		}
		else
		{
			HasReachedDailyAdFreeReward = false;
		}

	}



	public static void Show()
	{
		Storage.Log ("AdJoeHandler.Show");
		Adjoe.ShowAdFreeOfferwall();
	}

	static void AdjoeInitialisationSuccess()
	{
		Storage.Log ("AdJoeHandler.AdjoeInitialisationSuccess");

		updateAdFreeRewardReached();

	}

	static void AdjoeInitialisationError(Exception exception)
	{
		string s = "null";
		if(exception != null){s = exception.Message;}
		
		Storage.Log ("AdJoeHandler.AdjoeInitialisationError:" + s);
		
	}

	static void AdjoeRewardSuccessListener(AdjoeRewardResponse response)
	{
		HasReachedDailyAdFreeReward = response.HasReachedDailyAdFreeReward;

		Storage.Log ("AdJoeHandler.AdjoeRewardSuccessListener: " + response.HasReachedDailyAdFreeReward);
	}

	static void AdjoeRewardErrorListener(AdjoeRewardResponseError error)
	{		
		// An error that carries no exception leaves the previous flag value untouched.
		if(error.Exception != null)
		{
			HasReachedDailyAdFreeReward = false;
			Storage.Log (error.Exception.ToString());
		}
	}
}
