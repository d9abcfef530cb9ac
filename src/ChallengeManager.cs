/*
 * Builds the challenge table from an XML text resource on the first GetChallenges call. Each
 * Challenge is filled from optional attributes with fixed defaults, and its bought and completed
 * flags are restored from PlayerPrefs. Challenges are sorted by Index before they are keyed, and
 * every later call returns the same dictionary.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// Persistent singleton holding the challenges read from Resources "challenges", keyed by Index in
/// rising order.
/// </summary>
public class ChallengeManager : MonoBehaviour {

	private static ChallengeManager s_instance;

	/// <summary>
	/// Null until the first GetChallenges call; after that it is never rebuilt, so later changes to
	/// ConstantManager values are not picked up.
	/// </summary>
	private Dictionary<int, Challenge> m_arrChallenges;

	public static ChallengeManager GetInstance() {
		return s_instance;
	}

	private void Awake() {
		if (s_instance == null) {
			s_instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Loaded on first use, once the config has set CHALLENGE_COMPLETED_DIVIDER.
	/// </summary>
	public Dictionary<int, Challenge> GetChallenges() {
		if (m_arrChallenges == null) {
			LoadChallenges();
		}

		return m_arrChallenges;
	}

	private void LoadChallenges() {
		List<Challenge> arrChallenges = new List<Challenge>();

		TextAsset file = (TextAsset)Resources.Load(ConstantManager.CHALLENGE_PATH, typeof(TextAsset));
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(file.text);

		foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
			if (node.NodeType != XmlNodeType.Element) {
				continue;
			}

			Challenge challenge = new Challenge();
			challenge.Id = GetString(node, "id", string.Empty);
			challenge.Index = int.Parse(GetString(node, "index", "0"));
			challenge.Title = GetString(node, "title", string.Empty);
			challenge.Description = GetString(node, "description", string.Empty);
			// Enum.Parse is case-sensitive here and throws ArgumentException for a name that is
			// not a ChallengeType.
			challenge.Type = (ChallengeType)Enum.Parse(typeof(ChallengeType), GetString(node, "type", "ReachScore"));
			challenge.Price = int.Parse(GetString(node, "price", "0"));
			challenge.Reward = int.Parse(GetString(node, "reward", "0"));
			// Integer division: a reward of 250 with a divider of 2 gives 125, and 251 gives 125
			// too. A divider of 0 throws DivideByZeroException.
			challenge.CompletedReward = challenge.Reward / ConstantManager.CHALLENGE_COMPLETED_DIVIDER;
			challenge.ScoreTarget = int.Parse(GetString(node, "score", "0"));
			challenge.TimeTarget = int.Parse(GetString(node, "time", "0"));
			challenge.Difficulty = int.Parse(GetString(node, "difficulty", "0"));
			// Invariant culture, so "1.5" reads as 1.5 on any device locale; the value is -1 when
			// the attribute is absent.
			challenge.Speed = float.Parse(GetString(node, "speed", "-1"), System.Globalization.CultureInfo.InvariantCulture);
			// bool.Parse takes "true" or "false" in any letter case; any other text throws
			// FormatException.
			challenge.ShowAnchor = bool.Parse(GetString(node, "anchor", "false"));
			challenge.ReversePsychology = bool.Parse(GetString(node, "reverse", "false"));
			challenge.ForcePowerups = bool.Parse(GetString(node, "forcepowerups", "false"));
			challenge.AllowPurchases = bool.Parse(GetString(node, "purchases", "true"));
			challenge.Colors = ParseInts(GetString(node, "colors", string.Empty));
			challenge.Range = ParseInts(GetString(node, "range", string.Empty));
			challenge.ForcedPowerups = ParsePowerups(GetString(node, "forced", string.Empty));
			challenge.DisabledPowerups = ParsePowerups(GetString(node, "disabled", string.Empty));

			string image = GetString(node, "image", string.Empty);
			if (image != string.Empty) {
				challenge.Image = (Texture2D)Resources.Load(image, typeof(Texture2D));
			}

			// The challenge with Index 0 always counts as bought; the others need their saved
			// flag.
			challenge.Bought = challenge.Index == 0 || PlayerPrefs.GetInt("CHALLENGE_BOUGHT_" + challenge.Id, 0) == 1;
			challenge.Completed = PlayerPrefs.GetInt("CHALLENGE_COMPLETED_" + challenge.Id, 0) == 1;

			arrChallenges.Add(challenge);
		}

		arrChallenges.Sort(delegate(Challenge a, Challenge b) { return a.Index.CompareTo(b.Index); });

		m_arrChallenges = new Dictionary<int, Challenge>();
		foreach (Challenge challenge in arrChallenges) {
			// Add throws ArgumentException on a repeated Index. This includes two challenges that
			// both leave out the index attribute and so default to 0.
			m_arrChallenges.Add(challenge.Index, challenge);
		}
	}

	private static string GetString(XmlNode node, string name, string defaultValue) {
		// Only a missing attribute takes the default; an attribute that is present but empty gives
		// an empty string, which int.Parse rejects.
		return node.Attributes[name] != null ? node.Attributes[name].Value : defaultValue;
	}

	// "1,3,2" -> {1, 3, 2}; "" -> {}
	private static int[] ParseInts(string list) {
		// Whitespace-only text counts as empty. A trailing comma, as in "1,2,", leaves an empty
		// last item, and int.Parse throws on it.
		if (list.Trim() == string.Empty) {
			return new int[0];
		}

		string[] arrValues = list.Split(',');
		int[] arrInts = new int[arrValues.Length];
		for (int i = 0; i < arrValues.Length; i++) {
			arrInts[i] = int.Parse(arrValues[i].Trim());
		}

		return arrInts;
	}

	// "Slow,Life" -> PowerupManager.PowerupType names; "" -> {}
	private static PowerupManager.PowerupType[] ParsePowerups(string list) {
		if (list.Trim() == string.Empty) {
			return new PowerupManager.PowerupType[0];
		}

		string[] arrValues = list.Split(',');
		PowerupManager.PowerupType[] arrPowerups = new PowerupManager.PowerupType[arrValues.Length];
		for (int i = 0; i < arrValues.Length; i++) {
			// Each name is trimmed and matched case-sensitively; an unknown name throws
			// ArgumentException.
			arrPowerups[i] = (PowerupManager.PowerupType)Enum.Parse(typeof(PowerupManager.PowerupType), arrValues[i].Trim());
		}

		return arrPowerups;
	}
}
