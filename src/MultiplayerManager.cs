using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using GooglePlayGames;

/// <summary>
/// Persistent singleton for online play: sends and reads match messages through the room, picks bot
/// opponents, forwards colour and power-up events to the match UI, and publishes and fetches the
/// leaderboard.
/// </summary>
public class MultiplayerManager : MonoBehaviour {

	public enum MultiplayerMode { PlayFriend, QuickMatch, PlayBot }

	/// <summary>
	/// One leaderboard row. A negative Index or Score marks the gap before the player's own row.
	/// </summary>
	public class LeaderboardData {
		public int Index, Score;
		public string Name;
		public bool OwnPlayer;
	}

	private static MultiplayerManager s_instance;

	public Sprite OpponentAvatar, UserAvatar;

	private MultiplayerUi m_ui;
	private List<string[]> m_arrOpponents;

	private List<LeaderboardData> m_arrScores = new List<LeaderboardData>();
	private bool m_bDataReady = false;
	// The request whose answer is awaited; an older answer arriving late is ignored.
	private WWW m_scoreRequest;

	public static MultiplayerManager GetInstance() {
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

	#region Messages
	public void Send(MultiplayerMessage msg) {
		// Bot matches have no room, so nothing is sent.
		if (!PlayGamesPlatform.Instance.RealTime.IsRoomConnected()) {
			return;
		}

		PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, msg.ToByteArray());

		// Every message but a ping expects a ping back; a silent opponent ends the match.
		if (msg.Type != MultiplayerMessage.MessageType.Ping) {
			MultiplayerLogic logic = FindObjectOfType<MultiplayerLogic>();
			if (logic != null) {
				logic.WaitForPong();
			}
		}
	}

	public MultiplayerMessage Receive(byte[] data) {
		return new MultiplayerMessage(data);
	}
	#endregion

	#region Bot
	public MultiplayerOpponent GetRandomOpponent() {
		if (m_arrOpponents == null) {
			LoadOpponents();
		}

		string[] entry = m_arrOpponents[UnityEngine.Random.Range(0, m_arrOpponents.Count)];

		MultiplayerOpponent opponent = new MultiplayerOpponent();
		opponent.Init(int.Parse(entry[1]), int.Parse(entry[2]), entry[0]);
		return opponent;
	}

	/// <summary>
	/// Reads Resources "opponents": &lt;opponents&gt;&lt;opponent name accuracy speed/&gt;...
	/// </summary>
	private void LoadOpponents() {
		m_arrOpponents = new List<string[]>();

		TextAsset file = (TextAsset)Resources.Load(ConstantManager.OPPONENTS_PATH, typeof(TextAsset));
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(file.text);

		foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
			if (node.NodeType != XmlNodeType.Element) continue;

			m_arrOpponents.Add(new string[] {
				node.Attributes["name"].Value,
				node.Attributes["accuracy"].Value,
				node.Attributes["speed"].Value
			});
		}
	}
	#endregion

	#region User Interface
	public void RegisterUserInterface(MultiplayerUi ui) {
		m_ui = ui;
	}

	public void SetUserInterfaceColor(Color color) {
		if (m_ui != null) {
			m_ui.SetColor(color);
		}
	}

	/// <summary>
	/// Shows the power-up icon on the match UI, for own and received power-ups alike. Never sends.
	/// </summary>
	public void PowerupNotification(PowerupManager.PowerupType type) {
		if (m_ui != null) {
			m_ui.ShowPowerup(type);
		}
	}
	#endregion

	#region Leaderboard
	/// <summary>
	/// Publishes the last result: the score in single player, the win count in multiplayer. The
	/// server keeps the best per player, so publishing the same result twice is harmless.
	/// </summary>
	public void PublishScore() {
		bool multiplayer = UserManager.GameState == MainLogic.GameState.MultiPlayer;
		int score = multiplayer ? PlayerPrefs.GetInt("WINS", 0) : UserManager.LastScore;

		string url = ConstantManager.LEADERBOARD_PUBLISH_PATH
			+ "?id=" + WWW.EscapeURL(PlayerPrefs.GetString("UNIQUE_ID", Util.GenerateUniqueId()))
			+ "&name=" + WWW.EscapeURL(PlayerPrefs.GetString("ONLINE_NAME", "SwipeyPlayer"))
			+ "&score=" + score
			+ "&mode=" + (multiplayer ? "multi" : "single");

		StartCoroutine(PublishRequest(url));
	}

	private IEnumerator PublishRequest(string url) {
		WWW webRequest = new WWW(url);
		yield return webRequest;

		if (!String.IsNullOrEmpty(webRequest.error)) {
			Debug.Log("MultiplayerManager - PublishScore failed: " + webRequest.error);
		}
	}

	/// <summary>
	/// Asks for the rows of one mode and period ("Day", "Week" or "AllTime").
	/// </summary>
	public void TriggerGetScore(bool multiplayer, string period) {
		m_bDataReady = false;
		m_arrScores = new List<LeaderboardData>();

		string url = ConstantManager.LEADERBOARD_REQUEST_PATH
			+ "?id=" + WWW.EscapeURL(PlayerPrefs.GetString("UNIQUE_ID", Util.GenerateUniqueId()))
			+ "&mode=" + (multiplayer ? "multi" : "single")
			+ "&period=" + WWW.EscapeURL(period);

		m_scoreRequest = new WWW(url);
		StartCoroutine(ScoreRequest(m_scoreRequest));
	}

	private IEnumerator ScoreRequest(WWW webRequest) {
		yield return webRequest;

		if (webRequest != m_scoreRequest) {
			yield break;
		}

		// An error (offline included) leaves the list empty but still ends the wait.
		if (String.IsNullOrEmpty(webRequest.error)) {
			m_arrScores = ParseScores(webRequest.text);
		}
		else {
			Debug.Log("MultiplayerManager - TriggerGetScore failed: " + webRequest.error);
		}

		m_bDataReady = true;
	}

	/// <summary>
	/// One row per line: "rank|name|score|own", own being 1 for the player's row.
	/// </summary>
	private List<LeaderboardData> ParseScores(string text) {
		List<LeaderboardData> rows = new List<LeaderboardData>();

		foreach (string line in text.Split('\n')) {
			string[] fields = line.Trim('\r').Split('|');
			if (fields.Length < 4) continue;

			LeaderboardData row = new LeaderboardData();
			row.Index = int.Parse(fields[0]);
			row.Name = fields[1];
			row.Score = int.Parse(fields[2]);
			row.OwnPlayer = fields[3] == "1";
			rows.Add(row);
		}

		return rows;
	}

	public bool IsDataReady() {
		return m_bDataReady;
	}

	public List<LeaderboardData> GetScore() {
		return m_arrScores;
	}
	#endregion
}
