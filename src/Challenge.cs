using UnityEngine;

/// <summary>
/// One challenge level read by ChallengeManager. Bought and Completed are kept in PlayerPrefs
/// "CHALLENGE_BOUGHT_&lt;id&gt;" and "CHALLENGE_COMPLETED_&lt;id&gt;"; the first challenge counts as bought.
/// </summary>
public class Challenge {
	public string Id, Title, Description;
	public int Index;
	public Texture2D Image;
	public bool Bought, Completed;
	public int Price, Reward, CompletedReward, ScoreTarget, TimeTarget, Difficulty;
	public ChallengeType Type;
	public bool ShowAnchor, ReversePsychology, ForcePowerups, AllowPurchases;
	public PowerupManager.PowerupType[] ForcedPowerups, DisabledPowerups;
	public int[] Colors, Range;
	public float Speed;

	/// <summary>
	/// Starts a fresh run of this challenge.
	/// </summary>
	public void Play() {
		MainLogic.ChallengeData = this;
		MainLogic.ResetScore = true;
		MainLogic.ShowSaveMe = false;
		ChallengeCarousel.SelectedId = Id;
		ScreenManager.GetInstance().Go("InfiniteLevel");
	}

	/// <summary>
	/// Charges the price (the caller has checked it) and unlocks the challenge for good.
	/// </summary>
	public void Buy(MonoBehaviour host) {
		UserManager.Buy(Price);
		Bought = true;
		PlayerPrefs.SetInt("CHALLENGE_BOUGHT_" + Id, 1);
	}

	/// <summary>
	/// Marks the challenge completed; the end screen pays the reward.
	/// </summary>
	public void Complete(MonoBehaviour host) {
		Completed = true;
		PlayerPrefs.SetInt("CHALLENGE_COMPLETED_" + Id, 1);
	}
}
