using UnityEngine;
using System.Collections.Generic;
using System;

using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames;

/// <summary>
/// Receives room events and messages for one match; the same flow also runs bot matches, where no
/// room exists and the bot is driven from Update.
/// </summary>
public class MultiplayerLogic : MonoBehaviour, RealTimeMultiplayerListener {
    // Determine how this session was initialized.
    public static MultiplayerManager.MultiplayerMode Mode = 
        MultiplayerManager.MultiplayerMode.QuickMatch;

    // If the Multiplayer Invitation was accepted, trigger this game.
    public static string InvitationId = string.Empty;
    
    // Opponent's name
    private static string s_strOpponentName;

    // If the game has already started
    private bool m_bStarted = false;

    // If the game has not ended yet.
    private bool m_bEnded = false;

    // Opponent score
    private int m_nOpponentScore = 0;

    // Link to the game logic class.
    private MainLogic m_logic;

    // Optional. Loading screen for beggining.
    public SpinningLoad Spinner;

    // Multiplayer-Related GameObjects in the scene.
    public GameObject MainGame;
    public GameObject MultiplayerUi;

    // Incoming Multiplayer messages queue to deal from the main thread.
    public static List<MultiplayerMessage> MessageQueue = new List<MultiplayerMessage>();

    // Multiplayer Bot Logic.
    private MultiplayerOpponent m_opponent;

    // Once both players are connected, this will be true.
    private bool m_bCanEnterGame = false;

    // Indicates we're in the Intro state.
    private bool m_bIntroActive = true;

    // Holds the wait-time since the launching of this session.
    private int m_nWaitTime = 0;
    // Determines the amount of updates the game ticked since start.
	private int m_nCounter = 0;

    // Handshake Seed
    private int m_nSeed = 0;

    // Holds the time elapsed to accept a ping.
    private int m_nPingCounter = int.MaxValue;

	// Initialization
    void Start() {
        // Resize guiTexts for diff. DPIs.
        TextManager.ResizeTexts();

        // Set up the loading spinner.
        Spinner.Init(string.Empty, 0, string.Empty);
        MainGame.SetActive(false);
        MultiplayerUi.SetActive(false);

        // Fetch network logic.
        m_logic = MainGame.GetComponent<MainLogic>();

        // Bot mode, or an unauthenticated user, skips room setup and calls OnRoomConnected(true)
        // directly, so m_opponent is only set on this path, where the match is a bot match.
        if(Social.localUser.authenticated 
        && Mode != MultiplayerManager.MultiplayerMode.PlayBot) {
            switch(Mode) {
            case MultiplayerManager.MultiplayerMode.PlayFriend:
                // Either open invitation list or start game if accepted.
                if(InvitationId == string.Empty) {
                    // The second number is the number of players. 
                    // ==2 for 1 on 1 Matches.
                    PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(1, 1, 1, this);
					// Only these two overlays are hidden here, while the other paths hide every
					// overlay.
					OverlayManager.GetInstance().SetVisible(false, "ToolOverlay");
					OverlayManager.GetInstance().SetVisible(false, "PurchaseOverlay");
                }
                else {
                    PlayGamesPlatform.Instance.RealTime.AcceptInvitation(InvitationId, this);
                    // Cleared at once so a later session does not accept the same invitation
                    // again.
                    InvitationId = string.Empty;

                    OverlayManager.GetInstance().SetVisible(false);
                }
                break;
            case MultiplayerManager.MultiplayerMode.QuickMatch:
                // Find a random room that has 1 free space. 
                PlayGamesPlatform.Instance.RealTime.CreateQuickGame(1, 1, 1, this);

                OverlayManager.GetInstance().SetVisible(false);
                break;
            }
        }
        else {
            // Play against a bot.
            Mode = MultiplayerManager.MultiplayerMode.PlayBot;
            m_opponent = MultiplayerManager.GetInstance().GetRandomOpponent();
            OnRoomConnected(true);

            OverlayManager.GetInstance().SetVisible(false);
        }

        // Set up the MP state.
        UserManager.GameState = MainLogic.GameState.MultiPlayer;

        // Tracking.
        TrackingManager.GetInstance().Track(TrackingManager.TrackingType.Multiplayer, new string[] {
            "Started",
            Mode.ToString()
        });
    }

    public void OnRoomConnected(bool success) {
        if(success) {
            string localName = string.Empty;

            if(Mode == MultiplayerManager.MultiplayerMode.PlayBot) {
                m_bCanEnterGame = true;

                s_strOpponentName = m_opponent.GetName();
                localName = Social.localUser.authenticated 
                    ? Social.localUser.userName
                    : PlayerPrefs.GetString("ONLINE_NAME", "You");

                // Fetch a color preset.
                int[] generatedPresetColors, generatedColorRange;
                GeneratePreset(out generatedPresetColors, out generatedColorRange);

                m_logic.SetPresetColors(
                    generatedPresetColors,
                    generatedColorRange
                );
            }
            else {
                // Compared against the opponent's seed in the Decide handler; the higher seed
                // generates the colour preset. On equal seeds neither side generates one.
                m_nSeed = UnityEngine.Random.Range(0, int.MaxValue);

                // Get first player if it's not self.
                Participant participantA = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants()[0];
                // Assumes exactly two connected participants; fewer makes the index throw.
                Participant participantB = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants()[1];

                // Check if participantA is self, and obtain participantB in that case.
                Participant opponent = participantB.ParticipantId == PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId
                    ? participantA : participantB;

                // Fetch name.
                s_strOpponentName = opponent.DisplayName;
                localName = PlayGamesPlatform.Instance.RealTime.GetSelf().DisplayName;

                // Handshake with Opponent.
                MultiplayerManager.GetInstance().Send(
                    new MultiplayerMessage(
                        "Handshake",
                        m_nSeed,
                        PlayGamesPlatform.Instance.localUser.id
                    )
                );
            }

            // Set label
            MultiplayerUi.GetComponent<MultiplayerUi>().SetNames(s_strOpponentName, localName);
        } 
        else {
            // Return to the Multiplayer menu in case of failure.
            ScreenManager.GetInstance().GoBack();
        }
    }

	// Destroy 
    public void OnDestroy() {
        // Tell other player we're leaving.
        MultiplayerManager.GetInstance().Send(
            new MultiplayerMessage(
                "EndGame", 
                m_bEnded ? 1 : -1
            )
        );

        if(Mode == MultiplayerManager.MultiplayerMode.PlayBot) return;
        if(PlayGamesPlatform.Instance.RealTime.IsRoomConnected()) {
            PlayGamesPlatform.Instance.RealTime.LeaveRoom();
        }
    }

    public void OnRealTimeMessageReceived(MultiplayerMessage msg) {
        // Any incoming message counts as proof that the opponent is present and lets the intro
        // finish.
        m_bCanEnterGame = true;

        switch(msg.Type) {
        case MultiplayerMessage.MessageType.Decide:
            // Check who's seed is stronger.
            if(m_nSeed > msg.Value) {
                // Fetch a color preset.
                int[] generatedPresetColors, generatedColorRange;
                GeneratePreset(out generatedPresetColors, out generatedColorRange);

                // Send it to the opponent
                MultiplayerManager.GetInstance().Send(
                    new MultiplayerMessage(
                        "Init",
                        generatedPresetColors,
                        generatedColorRange
                    )
                );

                // Set it to our main graph.
                m_logic.SetPresetColors(
                    generatedPresetColors,
                    generatedColorRange
                );
            }

            // Both sides reach this line whichever seed won, so each loads the other's avatar.
            GoogleManager.GetInstance().LoadAvatar(msg.Id, "opponent");
            SendPing();
            break;

        case MultiplayerMessage.MessageType.Init:
            m_logic.SetPresetColors(
                msg.PresetColors, 
                msg.ColorRange
            );
            SendPing();
            break;

        case MultiplayerMessage.MessageType.Swipe:
            // A non-negative value scores one point; a negative value is added as it is, e.g. -5
            // lowers the score by 5.
            m_nOpponentScore += (msg.Value >= 0) ? 1 : msg.Value;
            m_logic.SetNextColor(msg.Value);
            m_logic.SwipeCircle(msg.Value, true);

            // Check for powerups
            if(msg.PowerupType != PowerupManager.PowerupType.None) {
                PowerupManager.GetInstance().InitPowerup(msg.PowerupType);
            }
            SendPing();
            break;

        case MultiplayerMessage.MessageType.End:
            ForceEnd();
            SendPing();
            break;

        case MultiplayerMessage.MessageType.Ping:
            // Resetting to int.MaxValue stops the countdown in Update until WaitForPong arms it
            // again.
            m_nPingCounter = int.MaxValue;
            break;
        }
    }

    // Called when the other player has sent an action.
    public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data) {
        // Messages arriving this way are handled at once, not through MessageQueue.
        MultiplayerMessage msg = MultiplayerManager.GetInstance().Receive(data);
        OnRealTimeMessageReceived(msg);
    }

    // Unused methods from the listener.
    public void OnRoomSetupProgress(float progress) { }
    public void OnLeftRoom() { }
    public void OnPeersConnected(string[] participantIds) { }
    public void OnPeersDisconnected(string[] participantIds) { }

    // Wait for a pong to arrive for the session to keep going.
    public void WaitForPong() {
        // Arms the countdown only while it is idle, so repeated calls do not restart a running
        // one.
        if(m_nPingCounter > ConstantManager.MP_MAX_PING 
        && Mode != MultiplayerManager.MultiplayerMode.PlayBot) {
            m_nPingCounter = ConstantManager.MP_MAX_PING;
        }
    }

    // Send a "i'm here" to the opponent.
    private void SendPing() {
        MultiplayerMessage msg = new MultiplayerMessage("Ping", 0);
        // The two-argument constructor sets End, so the type is overwritten here.
        msg.Type = MultiplayerMessage.MessageType.Ping;

        MultiplayerManager.GetInstance().Send(msg);
    }

	// ForceEnd 
    private void ForceEnd() {
        // The guard keeps a win from being counted twice when an End message and a ping timeout
        // both fire.
        if (!m_bEnded) {
			// A disconnect counts as a local win, and LastScore is set to the full target.
			m_nOpponentScore = 0;

			int wins = PlayerPrefs.GetInt("WINS", 0);
			PlayerPrefs.SetInt("WINS", wins + 1);

			UserManager.GameState = MainLogic.GameState.MultiPlayer;
			UserManager.LastScore = Mathf.Abs(ConstantManager.MP_TARGET);
			UserManager.CoinsToAdd = true;

			// The match is decided: the bot and the scoring stop.
			m_bStarted = false;
			m_bEnded = true;

			MultiplayerUi.GetComponent<MultiplayerUi>().EndGame("DISCONNECTED");

			TrackingManager.GetInstance().Track(TrackingManager.TrackingType.Multiplayer, new string[] {
				"Ended",
				"Disconnected"
			});
        }
    }

    // GeneratePreset
	private void GeneratePreset(out int[] preset, out int[] range) {
		List<int> colors = new List<int>();
		int numOfColors = UnityEngine.Random.Range(2, 5);

		for (int i = 0; i < numOfColors; i++) {
			int index;
			do {
				index = UnityEngine.Random.Range(0, ConstantManager.COLORS.Length);
			} while(colors.Contains(index));

			colors.Add(index);
		}

		List<int> generated = new List<int>();
		for (int i = 0; i < 30; i++) {
			generated.Add(colors[UnityEngine.Random.Range(0, colors.Count)]);
		}

		preset = generated.ToArray();
		range = colors.ToArray();
	}

	// HandleMessages
	void Update() {
        // Takes one queued message per frame, in the order it arrived.
        if(MessageQueue.Count > 0) {
            MultiplayerMessage msg = MessageQueue[0];
            MessageQueue.RemoveAt(0);
            OnRealTimeMessageReceived(msg);
        }

        // Count for max preparation time.
        m_nWaitTime++;

        Spinner.TriggeredUpdate();

        // Pingtime update.
        if(m_nPingCounter <= ConstantManager.MP_MAX_PING) {
            // Counts frames, not seconds, so the timeout depends on the frame rate.
            m_nPingCounter--;

            if(m_nPingCounter <= 0) {
                ForceEnd();
            }
        }

        // If Intro is not active and the opponent is ready, the UI will show up.
        if(m_bCanEnterGame && m_bIntroActive) {
			Spinner.gameObject.SetActive(false);

			MainGame.SetActive(false);
			MultiplayerUi.SetActive(true);


			m_bIntroActive = false;
		}

        // Once the UI is in position, the game starts.
        if(!m_bIntroActive 
        && !m_bStarted 
        && !m_bEnded 
        && MultiplayerUi.GetComponent<MultiplayerUi>().IsReady()) {

			// Starts once, after the intro UI reports ready; m_bStarted then stops this block from
			// running again.
			m_logic.SetState(MainLogic.GameState.MultiPlayer);
			MainGame.SetActive(true);

			m_bStarted = true;

			OverlayManager.GetInstance().SetVisible(true, "PurchaseOverlay");
			OverlayManager.GetInstance().GetOverlay("PurchaseOverlay").GetComponent<PurchaseOverlay>().SetTutorial(false, true, false);
		}

        // We're playing!
        if(m_bStarted) {
            // Tick!
            m_nCounter++;

            // Enable opponent bot if not mp
            if(Mode == MultiplayerManager.MultiplayerMode.PlayBot) {
                // Get circle data and decide!
                int totalCircles, correctCircles;
                bool specialMode;
                m_logic.GetCircleData(out totalCircles, out correctCircles, out specialMode);

                // Get decision to make.
                int botDecision = m_opponent.Decide(totalCircles, correctCircles, specialMode, m_nCounter * 5);

                // Act.
                if(botDecision != 0) {
                    bool correct = m_logic.SwipeCircle(botDecision, true);
                    // Only correct swipes score for the bot, so its -5 mistakes lower its score
                    // only when the swipe is accepted.
                    if(correct) m_nOpponentScore += botDecision;
                }
            }

            // Set personal MP score.
            int localScore = m_logic.GetScore();
            MultiplayerUi.GetComponent<MultiplayerUi>().SetScores(m_nOpponentScore, localScore);

            // Check status and end
            if(m_nOpponentScore >= ConstantManager.MP_TARGET 
            || localScore >= ConstantManager.MP_TARGET) {
                // Check for loss.
                bool lost = m_nOpponentScore >= ConstantManager.MP_TARGET;

                // If both scores reach the target in the same frame, the opponent's check wins and
                // this counts as a loss.
                if (!lost) {
                    int wins = PlayerPrefs.GetInt("WINS", 0);
		            PlayerPrefs.SetInt("WINS", wins + 1);
                }

                // Update MainLogic.
				UserManager.LastScore = Mathf.Abs(localScore);
                UserManager.CoinsToAdd = !lost;

                // Draw scoreboard.
                MultiplayerUi.GetComponent<MultiplayerUi>().EndGame(lost ? "LOSE" : "WIN");

                TrackingManager.GetInstance().Track(TrackingManager.TrackingType.Multiplayer, new string[] {
                    "Ended",
                    lost ? "Lost" : "Won"
                });

                // Clearing m_bStarted stops the bot and the scoring once the match is decided.
                m_bStarted = false;
                m_bEnded = true;
            }
        }
        // Once all animations are over, this multiplayer session is over.
        if(m_bEnded 
        && MultiplayerUi.GetComponent<MultiplayerUi>().IsReady()) {
            // Runs every frame while the end UI stays ready, so LeaveRoom and Go may be called
            // more than once.
            if(Social.localUser.authenticated) {
                PlayGamesPlatform.Instance.RealTime.LeaveRoom();
            }
            ScreenManager.GetInstance().Go("EndGameScreen");
        }
    }

    #region Application Eventhandler
    public void OnApplicationPause ( bool pauseStatus ) {
    }

    #endregion
}
