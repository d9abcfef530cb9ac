/*
 * Loads the achievement tiers from an XML text resource when the first instance wakes and groups
 * them by target, so every tier of a target reads one stored counter. Track changes that counter,
 * saves it, completes each tier the counter has reached and then refreshes Progress for the group.
 * Counters and completion flags live in PlayerPrefs, so tiers done in an earlier session load as
 * completed and are not paid again.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// Persistent singleton that keeps one value per achievement target in PlayerPrefs ("ACH_&lt;target&gt;")
/// and completes, pays and remembers ("ACH_DONE_&lt;target&gt;_&lt;value&gt;") the tiers read from
/// Resources "achievements".
/// </summary>
public class AchievementManager : MonoBehaviour {
	public enum TargetType { Increment, Overwrite, IfLarger }

	public class Achievement {
		public string Target, Name, Description;
		public int Value, Progress, Reward;
		public bool Completed, NewAchievement, LoadingSprite;
		public Sprite Sprite;
	}

	private const string ACHIEVEMENTS_PATH = "achievements";

	private static AchievementManager s_instance;

	// Tiers grouped by target, each group in rising Value, groups in file order.
	private List<Achievement> m_arrAchievements;
	/// <summary>
	/// Key is the target; each list holds the same Achievement objects that m_arrAchievements
	/// holds.
	/// </summary>
	private Dictionary<string, List<Achievement>> m_arrTargets;
	private bool m_bLoaded = false;
	private bool m_bSuspended = false;

	public static AchievementManager GetInstance() {
		return s_instance;
	}

	/// <summary>
	/// Signed-in players and guests alike get the game's own achievement list.
	/// </summary>
	public static void AchievementScreenCallback() {
		ScreenManager.GetInstance().Go("AchievementCarousel");
	}

	private void Awake() {
		// A second instance destroys itself and returns before loading, so the first instance's
		// state is kept.
		if (s_instance == null) {
			s_instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else {
			Destroy(gameObject);
			return;
		}

		LoadAchievements();
	}

	private void LoadAchievements() {
		m_arrAchievements = new List<Achievement>();
		m_arrTargets = new Dictionary<string, List<Achievement>>();
		List<string> arrOrder = new List<string>();

		TextAsset file = (TextAsset)Resources.Load(ACHIEVEMENTS_PATH, typeof(TextAsset));
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(file.text);

		// <achievement target="" value="" reward="" name="" description="" [new="true"]/>
		foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
			if (node.NodeType != XmlNodeType.Element) {
				continue;
			}

			Achievement achievement = new Achievement();
			// The target, name, description, value and reward attributes must all be present; a
			// missing one throws NullReferenceException, and a non-integer value or reward throws
			// FormatException.
			achievement.Target = node.Attributes["target"].Value;
			achievement.Name = node.Attributes["name"].Value;
			achievement.Description = node.Attributes["description"].Value;
			achievement.Value = int.Parse(node.Attributes["value"].Value);
			achievement.Reward = int.Parse(node.Attributes["reward"].Value);
			// Optional: absent means false; when present it must be "true" or "false", in any
			// letter case.
			achievement.NewAchievement = node.Attributes["new"] != null && bool.Parse(node.Attributes["new"].Value);
			// The done flag is keyed by target and tier value, so two tiers with the same target
			// and value share one flag.
			achievement.Completed = PlayerPrefs.GetInt(GetDoneKey(achievement), 0) == 1;

			if (!m_arrTargets.ContainsKey(achievement.Target)) {
				m_arrTargets.Add(achievement.Target, new List<Achievement>());
				// Kept separately because Dictionary enumeration order is not guaranteed; groups
				// are appended in the order their targets first appear.
				arrOrder.Add(achievement.Target);
			}
			m_arrTargets[achievement.Target].Add(achievement);
		}

		foreach (string target in arrOrder) {
			List<Achievement> tiers = m_arrTargets[target];
			tiers.Sort(delegate(Achievement a, Achievement b) { return a.Value.CompareTo(b.Value); });
			UpdateProgress(target);
			m_arrAchievements.AddRange(tiers);
		}

		m_bLoaded = true;
	}

	private static string GetValueKey(string target) {
		return "ACH_" + target;
	}

	private static string GetDoneKey(Achievement achievement) {
		return "ACH_DONE_" + achievement.Target + "_" + achievement.Value;
	}

	private void UpdateProgress(string target) {
		int value = Get(target);
		foreach (Achievement achievement in m_arrTargets[target]) {
			// Example: a stored value of 7 with open tiers of 5 and 10 gives Progress 5 and 7. A
			// completed tier always shows its full Value, even after NewGame drops the counter.
			achievement.Progress = achievement.Completed ? achievement.Value : Mathf.Min(value, achievement.Value);
		}
	}

	/*******************************************************/
	/* TRACKING
	 */
	/*******************************************************/
	public void Track(string id, int value, TargetType type) {
		if (m_bSuspended || !m_arrTargets.ContainsKey(id)) {
			return;
		}

		// With a stored 4 and a value of 3, Increment gives 7, Overwrite gives 3 and IfLarger
		// gives 4; only Overwrite can lower the counter.
		int current = Get(id);
		switch (type) {
			case TargetType.Increment:
				current += value;
				break;
			case TargetType.Overwrite:
				current = value;
				break;
			case TargetType.IfLarger:
				current = Mathf.Max(current, value);
				break;
		}
		PlayerPrefs.SetInt(GetValueKey(id), current);

		foreach (Achievement achievement in m_arrTargets[id]) {
			// Every open tier at or under the new counter completes in this one call, lowest
			// first, and each pays its own reward.
			if (!achievement.Completed && current >= achievement.Value) {
				Complete(achievement);
			}
		}

		// Runs after Complete, so newly completed tiers already show Progress equal to Value.
		UpdateProgress(id);
	}

	/// <summary>
	/// Each tier pays its reward once; completion is remembered even when the target's value drops
	/// again.
	/// </summary>
	private void Complete(Achievement achievement) {
		achievement.Completed = true;
		PlayerPrefs.SetInt(GetDoneKey(achievement), 1);

		Debug.Log("Achievement completed: " + achievement.Name + " (+" + achievement.Reward + " coins)");
		UserManager.AddCoins(achievement.Reward);
		SoundManager.GetInstance().PlaySound(SoundManager.SoundType.ACHIEVEMENT);
	}

	public int Get(string id) {
		return PlayerPrefs.GetInt(GetValueKey(id), 0);
	}

	public void SuspendAchievements(bool suspend) {
		m_bSuspended = suspend;
	}

	/// <summary>
	/// The per-game targets start again from 0.
	/// </summary>
	public void NewGame() {
		// Only counters are cleared; done flags stay, so completed tiers are not paid again. This
		// runs even while achievements are suspended.
		foreach (string target in m_arrTargets.Keys) {
			if (target.EndsWith("_GAME")) {
				PlayerPrefs.SetInt(GetValueKey(target), 0);
				UpdateProgress(target);
			}
		}
	}

	public bool IsLoaded() {
		return m_bLoaded;
	}

	public Achievement[] GetAchievements() {
		// Each call returns a new array, but its elements are the live objects that Track keeps
		// changing.
		return m_arrAchievements.ToArray();
	}
}
