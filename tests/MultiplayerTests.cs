/*
 * Tests for online play. They cover practice against a bot, signing in, a quick match against
 * another device, a peer that stops answering, leaving before a peer joins, an invitation, sign-in
 * kept after a restart, and the rules bots decide by. The other device is Peer: a UDP socket on
 * loopback that sends and reads datagrams whose first byte tells their kind. Peer sets
 * GAME_ROOM_PORT and GAME_PEER_PORT in its constructor, so each test creates it before SignIn
 * starts the game. Messages the game sends are read only when Pump runs, so waits that need an
 * answer call it on every frame.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

public class MultiplayerTests
{
	[Fact]
	public void PracticeAgainstTheBotPlaysToAResultAndTheEndScreenFollows()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1));
		Play.InScene("MainScreen");
		ConstantManager.MP_TARGET = 3;   // a short match
		Play.Tap("Online");
		Play.InScene("OnlineScreen");
		Play.Tap("Practice");
		// No ONLINE_NAME is set yet, so Practice asks for a name first.
		Play.InScene("ChangeNameScreen");   // no name yet
		Host.Type("Tester");
		Play.Tap("Accept");
		Play.Until(() => Shows("Tester", "PlayerName"));
		// Waits up to 3000 frames for the bot to reach the short target of 3.
		Play.Until(() => Shows("You lose", "Counter"), 3000);
		Assert.Contains("text \"3\" (OpponentScore)", Program.Show());
		Play.InScene("EndGameScreen");
		Assert.NotNull(Play.Find("Button", "Online"));
		// A lost match adds no win.
		Assert.Equal(0, PlayerPrefs.GetInt("WINS", 0));
	}

	[Fact]
	public void QuickMatchWithoutSignInOffersToConnectAndConnectSignsIn()
	{
		SignIn();
		Assert.Equal("OnlineScreen", Host.Scene);
		Assert.True(Social.localUser.authenticated);
		// Signing in tracks the G+_CONNECT achievement once.
		Assert.Equal(1, AchievementManager.GetInstance().Get("G+_CONNECT"));
	}

	[Fact]
	public void QuickMatchAgainstAPeerShowsItsScoreAndTheResult()
	{
		using (Peer peer = new Peer())
		{
			SignIn();
			Play.Tap("Quick match");
			peer.Join();
			// The game opens with a Decide message that carries the signed-in user's id.
			Play.Until(() => peer.Got(MultiplayerMessage.MessageType.Decide) != null);
			Assert.Equal(Social.localUser.id, peer.Got(MultiplayerMessage.MessageType.Decide).Id);
			peer.Send(new MultiplayerMessage("Handshake", 0, "peer_1"));   // the lower seed: the game sends the colours
			Play.Until(() => peer.Got(MultiplayerMessage.MessageType.Init) != null);
			// The side that sends the colours puts 30 preset colours in Init.
			Assert.Equal(30, peer.Got(MultiplayerMessage.MessageType.Init).PresetColors.Length);
			Assert.True(Shows("Petra", "OpponentName"));
			Play.Until(() => { peer.Pump(); MainLogic game = UnityEngine.Object.FindObjectOfType<MainLogic>(); return game != null && game.IsStarted(); }, 1000);

			peer.Swipes(2, 1);
			Play.Until(() => { peer.Pump(); return Shows("2", "OpponentScore"); });
			// Taking MP_SCORE_DECREASE off 2 gives the -3 the next wait expects.
			peer.Swipes(1, -ConstantManager.MP_SCORE_DECREASE);   // its mistake costs it points
			Play.Until(() => { peer.Pump(); return Shows("-3", "OpponentScore"); });
			// From -3, MP_TARGET + 3 swipes of 1 land exactly on MP_TARGET.
			peer.Swipes(ConstantManager.MP_TARGET + 3, 1);
			Play.Until(() => { peer.Pump(); return Shows("You lose", "Counter"); });
			Assert.True(Shows("" + ConstantManager.MP_TARGET, "OpponentScore"));
			peer.Send(new MultiplayerMessage("EndGame", 1));   // the peer leaves: too late to count as a win
			Play.Until(() => { peer.Pump(); return Host.Scene == "EndGameScreen"; });
			Assert.Equal(0, PlayerPrefs.GetInt("WINS", 0));
		}
	}

	[Fact]
	public void APeerThatStopsAnsweringEndsTheMatchAsADisconnectedWin()
	{
		using (Peer peer = new Peer())
		{
			// With no pings coming back, the game gives up after MP_MAX_PING frames; the wait
			// allows 60 more.
			peer.AnswerPings = false;
			SignIn();
			Play.Tap("Quick match");
			peer.Join();
			Play.Until(() => peer.Got(MultiplayerMessage.MessageType.Decide) != null);
			peer.Send(new MultiplayerMessage("Handshake", 0, "peer_1"));
			Play.Until(() => Shows("Disconnected", "Counter"), ConstantManager.MP_MAX_PING + 60);
			// A disconnection counts as a win, and the score is set to the target.
			Assert.Equal(1, PlayerPrefs.GetInt("WINS", 0));
			Play.InScene("EndGameScreen");
			Assert.Equal(ConstantManager.MP_TARGET, UserManager.LastScore);
		}
	}

	[Fact]
	public void LeavingAQuickMatchBeforeThePeerJoinsSendsItNothing()
	{
		using (Peer peer = new Peer())
		{
			SignIn();
			Play.Tap("Quick match");
			// Waits until the game's join datagram has arrived, then leaves through the Escape
			// prompt.
			Play.Until(() => { peer.Pump(); return peer.Joins > 0; });
			Host.Key(KeyCode.Escape);
			Play.Frames(1);
			Play.Tap("Leave");
			Play.InScene("OnlineScreen");
			peer.Pump();
			// Received holds only 'M' messages, so the game's join does not count. The peer got no
			// game message.
			Assert.Empty(peer.Received);
		}
	}

	// The inviting device's invitation reaches the game on its main menu, as accepted from the notification.
	[Fact]
	public void AnInvitationOnTheMainMenuOpensAFriendMatchThatJoinsTheRoom()
	{
		using (Peer peer = new Peer())
		{
			SignIn();
			Host.Key(KeyCode.Escape);
			Play.InScene("MainScreen");
			// An 'I' datagram carries the invitation id, the inviter's id and the inviter's name,
			// separated by "|".
			peer.Invite();
			Play.Until(() => Host.Scene == "Multiplayer");
			Assert.Equal(MultiplayerManager.MultiplayerMode.PlayFriend, MultiplayerLogic.Mode);
			peer.Join();
			Play.Until(() => peer.Got(MultiplayerMessage.MessageType.Decide) != null);
		}
	}

	[Fact]
	public void APlayerWhoSignedInIsSignedInAgainAtTheNextStart()
	{
		string dir = SignIn();
		Play.Restart(dir);
		Play.InScene("MainScreen");
		Assert.True(Social.localUser.authenticated);
	}

	// Practice bots, as MultiplayerLogic drives them (time = frames * 5): no swipe without a circle of the
	// main colour, a swipe is 1 or -5, and at most one in a check (time / 60, so 12 frames).
	[Fact]
	public void ABotSwipesOnlyAtCorrectCirclesAndAtMostOncePerCheck()
	{
		Play.NewGame();
		for (int k = 0; k < 150; k++)
		{
			MultiplayerOpponent bot = MultiplayerManager.GetInstance().GetRandomOpponent();
			// last starts at -12, so the first swipe always passes the check: at frame 5, 5 / 12 =
			// 0 > -1.
			int last = -12, swipes = 0;
			for (int frame = 1; frame <= 1800; frame++)
			{
				// With 0 as the second argument the bot must never swipe.
				Assert.Equal(0, bot.Decide(4, 0, false, frame * 5));
				int decision = bot.Decide(4, 1, false, frame * 5);
				if (decision == 0) continue;
				Assert.True(decision == 1 || decision == -5);
				// Swipes at frames 13 and 23 both fall in check 1 (13 / 12 = 23 / 12 = 1), so the
				// second one fails.
				Assert.True(frame / 12 > last / 12, bot.GetName() + " swiped twice in one check");
				last = frame;
				swipes++;
			}
			Assert.True(swipes > 0);
		}
	}

	// Opens the online menu and signs in through the popup Quick match shows.
	static string SignIn()
	{
		// Returns the data directory, so a test can restart on the same saved state.
		string dir = Play.NewGame(("PLAYED_TUTORIAL", 1));
		Play.InScene("MainScreen");
		Play.Tap("Online");
		Play.InScene("OnlineScreen");
		Play.Tap("Quick match");
		Play.Frames(1);
		Assert.NotNull(Play.Find("Label", "Sign in with Google"));
		Play.Tap("Connect");
		Play.Frames(2);
		return dir;
	}

	static bool Shows(string text, string name)
	{
		// Program.Show lists each text as text "value" (object name), and this matches one such
		// line.
		return Program.Show().Contains("text \"" + text + "\" (" + name + ")");
	}

	// The other device: bound to the game's peer port, speaking the room stand-in's wire format.
	class Peer : IDisposable
	{
		/// <summary>
		/// The peer's own socket, on a free loopback port that the game learns through
		/// GAME_PEER_PORT.
		/// </summary>
		UdpClient m_udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
		IPEndPoint m_game;
		public List<MultiplayerMessage> Received = new List<MultiplayerMessage>();
		public int Joins;
		public bool AnswerPings = true;

		public Peer()
		{
			// A free port is found by binding a throwaway socket to port 0 and closing it. The
			// game is told to use that port as its room port, and the peer sends there.
			using (UdpClient free = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
				m_game = (IPEndPoint)free.Client.LocalEndPoint;
			Environment.SetEnvironmentVariable("GAME_ROOM_PORT", m_game.Port.ToString());
			Environment.SetEnvironmentVariable("GAME_PEER_PORT", ((IPEndPoint)m_udp.Client.LocalEndPoint).Port.ToString());
		}

		// Waits for the game's join, then answers it.
		public void Join()
		{
			Play.Until(() => { Pump(); return Joins > 0; });
			// The answering 'J' names the peer "peer_1" with the display name "Petra", which the
			// game then shows as the opponent.
			Datagram('J', Encoding.UTF8.GetBytes("peer_1|Petra"));
		}

		public void Send(MultiplayerMessage msg) { Datagram('M', msg.ToByteArray()); }

		public void Invite() { Datagram('I', Encoding.UTF8.GetBytes("invitation_1|peer_1|Petra")); }

		public void Swipes(int count, int value)
		{
			for (int i = 0; i < count; i++) Send(new MultiplayerMessage("IncreaseScore", value, PowerupManager.PowerupType.None));
		}

		public MultiplayerMessage Got(MultiplayerMessage.MessageType type)
		{
			Pump();
			return Received.Find(m => m.Type == type);
		}

		// Reads what the game sent; every message but a ping is answered with a ping.
		public void Pump()
		{
			while (m_udp.Available > 0)
			{
				IPEndPoint from = null;
				byte[] d = m_udp.Receive(ref from);
				if (d[0] == 'J') Joins++;
				if (d[0] != 'M') continue;
				// Skips the kind byte and decodes the rest as a MultiplayerMessage.
				MultiplayerMessage msg = new MultiplayerMessage(d[1..]);
				Received.Add(msg);
				// Never answering a ping keeps the two sides from pinging each other forever.
				if (AnswerPings && msg.Type != MultiplayerMessage.MessageType.Ping)
				{
					MultiplayerMessage ping = new MultiplayerMessage("Ping", 0);
					ping.Type = MultiplayerMessage.MessageType.Ping;
					Send(ping);
				}
			}
		}

		void Datagram(char kind, byte[] data)
		{
			// A datagram is the kind byte followed by the payload.
			byte[] d = new byte[data.Length + 1];
			d[0] = (byte)kind;
			data.CopyTo(d, 1);
			m_udp.Send(d, d.Length, m_game);
		}

		public void Dispose() { m_udp.Close(); }
	}
}
