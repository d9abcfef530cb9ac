// Stands in for Google Play Games (older API: PlayGamesPlatform, RealTime, Participant, Invitation,
// RealTimeMultiplayerListener without OnParticipantLeft). Sign-in is UnityEngine.Social.localUser.
// A real-time room joins two game processes on this machine over UDP on 127.0.0.1: this side binds
// GAME_ROOM_PORT (default 47001) and sends to GAME_PEER_PORT (default 47002).
//
// Wire format, one datagram each:
//   'J' + UTF-8 "participantId|displayName"   join. Sent when a room opens and again every 0.5 s until the
//                                              peer's 'J' arrives; the first 'J' from the peer is answered
//                                              once with our own 'J'. On the peer's 'J': OnRoomConnected(true).
//   'M' + payload bytes                        a message (SendMessageToAll): the peer's
//                                              OnRealTimeMessageReceived(true, senderId, payload).
//   'I' + UTF-8 "invitationId|participantId|displayName"
//                                              an invitation. A room made by CreateWithInvitationScreen sends
//                                              it with each 'J'. A room ignores it; outside a room, once a
//                                              handler is registered (RegisterInvitationDelegate), this side
//                                              listens on GAME_ROOM_PORT and hands each new invitation to the
//                                              handler as accepted from the notification. AcceptInvitation
//                                              then opens a room as above.
// Anything else is ignored. Leaving sends nothing. Listener calls run on the frame thread (Host.Post).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public interface RealTimeMultiplayerListener
	{
		void OnRoomSetupProgress(float percent);
		void OnRoomConnected(bool success);
		void OnLeftRoom();
		void OnPeersConnected(string[] ids);
		void OnPeersDisconnected(string[] ids);
		void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
	}

	public class Participant
	{
		public string ParticipantId { get; set; }
		public string DisplayName { get; set; }
		public string AvatarURL { get; set; }
	}

	public class Invitation
	{
		public string InvitationId { get; internal set; }
		public Participant Inviter { get; internal set; }
	}

	public interface IRealTimeMultiplayerClient
	{
		void CreateQuickGame(uint minOpp, uint maxOpp, uint variant, RealTimeMultiplayerListener l);
		void CreateWithInvitationScreen(uint minOpp, uint maxOpp, uint variant, RealTimeMultiplayerListener l);
		void AcceptInvitation(string invitationId, RealTimeMultiplayerListener l);
		void SendMessageToAll(bool reliable, byte[] data);
		List<Participant> GetConnectedParticipants();
		Participant GetSelf();
		bool IsRoomConnected();
		void LeaveRoom();
	}
}

namespace GooglePlayGames.BasicApi
{
	public delegate void InvitationReceivedDelegate(Multiplayer.Invitation invitation, bool shouldAutoAccept);
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;
	using GooglePlayGames.BasicApi.Multiplayer;

	public class PlayGamesPlatform
	{
		static PlayGamesPlatform s_instance = new PlayGamesPlatform();
		public static PlayGamesPlatform Instance { get { return s_instance; } }

		// Host.Reset closes the room without calling its (destroyed) listener, and forgets the handler.
		static PlayGamesPlatform() { Host.OnReset += () => s_instance.m_realTime.Reset(); }

		UdpRoomClient m_realTime = new UdpRoomClient();
		public IRealTimeMultiplayerClient RealTime { get { return m_realTime; } }

		public void RegisterInvitationDelegate(InvitationReceivedDelegate deleg) { m_realTime.Register(deleg); }

		public UnityEngine.SocialPlatforms.ILocalUser localUser { get { return Social.localUser; } }
	}

	class UdpRoomClient : IRealTimeMultiplayerClient
	{
		class Room
		{
			public UdpClient Socket;
			public IPEndPoint Peer;
			public RealTimeMultiplayerListener Listener;
			public Participant Self, Other;   // Other: set on the frame thread when the peer's 'J' is handled
			public string Invitation;         // CreateWithInvitationScreen: its id, sent with each 'J'
			public volatile bool Answered;    // the peer's 'J' has arrived (receive thread)
			public volatile bool Closed;
		}

		Room m_room;   // frame thread only
		Room m_lobby;   // listens for invitations while no room is open; frame thread only
		InvitationReceivedDelegate m_invitations;
		string m_lastInvitation;   // the resends of an invitation already handed on are dropped

		public void CreateQuickGame(uint minOpp, uint maxOpp, uint variant, RealTimeMultiplayerListener l) { Open(l, null); }
		public void CreateWithInvitationScreen(uint minOpp, uint maxOpp, uint variant, RealTimeMultiplayerListener l) { Open(l, Guid.NewGuid().ToString("N")); }
		public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener l) { Open(l, null); }

		void Open(RealTimeMultiplayerListener listener, string invitation)
		{
			Close(ref m_room);
			Close(ref m_lobby);
			Room room = new Room();
			room.Listener = listener;
			room.Invitation = invitation;
			room.Self = MakeSelf();
			room.Peer = new IPEndPoint(IPAddress.Loopback, Port("GAME_PEER_PORT", 47002));
			if (!Bind(room, "room", ReceiveLoop))
			{
				Host.Post(() => listener.OnRoomConnected(false));
				return;
			}
			m_room = room;
		}

		// Binds GAME_ROOM_PORT for a room or the lobby and starts its receive thread; false, with the error printed, when
		// the port is taken.
		static bool Bind(Room room, string what, Action<Room> loop)
		{
			try
			{
				room.Socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, Port("GAME_ROOM_PORT", 47001)));
			}
			catch (SocketException e)
			{
				Host.Print(what + ": " + e.Message);
				return false;
			}
			room.Socket.Client.ReceiveTimeout = 500;
			Thread t = new Thread(() => loop(room));
			t.IsBackground = true;
			t.Start();
			return true;
		}

		// Background thread: sends 'J' until answered, hands what arrives to the frame thread.
		void ReceiveLoop(Room room)
		{
			byte[] join = Encoding.UTF8.GetBytes("J" + room.Self.ParticipantId + "|" + room.Self.DisplayName);
			byte[] invite = Encoding.UTF8.GetBytes("I" + room.Invitation + "|" + room.Self.ParticipantId + "|" + room.Self.DisplayName);
			DateTime lastJoin = DateTime.MinValue;
			while (!room.Closed)
			{
				try
				{
					if (!room.Answered && (DateTime.UtcNow - lastJoin).TotalSeconds >= 0.5)
					{
						room.Socket.Send(join, join.Length, room.Peer);
						if (room.Invitation != null) room.Socket.Send(invite, invite.Length, room.Peer);
						lastJoin = DateTime.UtcNow;
					}
					IPEndPoint from = null;
					byte[] d = room.Socket.Receive(ref from);
					if (d.Length == 0) continue;
					if (d[0] == 'J')
					{
						string[] p = Encoding.UTF8.GetString(d, 1, d.Length - 1).Split(new char[] { '|' }, 2);
						if (!room.Answered)
						{
							room.Answered = true;
							room.Socket.Send(join, join.Length, room.Peer);
						}
						Host.Post(() => Joined(room, p[0], p.Length > 1 ? p[1] : ""));
					}
					else if (d[0] == 'M')
					{
						byte[] payload = new byte[d.Length - 1];
						Array.Copy(d, 1, payload, 0, payload.Length);
						Host.Post(() => Received(room, payload));
					}
				}
				catch (SocketException) { }   // receive timeout, or the socket was closed
				catch (ObjectDisposedException) { }
			}
		}

		void Joined(Room room, string id, string name)
		{
			if (room != m_room || room.Other != null) return;
			room.Other = new Participant { ParticipantId = id, DisplayName = name, AvatarURL = "" };
			room.Listener.OnRoomConnected(true);
		}

		void Received(Room room, byte[] payload)
		{
			if (room != m_room) return;
			room.Listener.OnRealTimeMessageReceived(true, room.Other != null ? room.Other.ParticipantId : "", payload);
		}

		public void SendMessageToAll(bool reliable, byte[] data)
		{
			if (m_room == null) return;
			byte[] d = new byte[data.Length + 1];
			d[0] = (byte)'M';
			Array.Copy(data, 0, d, 1, data.Length);
			m_room.Socket.Send(d, d.Length, m_room.Peer);
		}

		// [self, other] sorted by id once connected; [self] while waiting; empty without a room.
		public List<Participant> GetConnectedParticipants()
		{
			List<Participant> list = new List<Participant>();
			if (m_room == null) return list;
			list.Add(m_room.Self);
			if (m_room.Other != null) list.Add(m_room.Other);
			list.Sort((a, b) => string.CompareOrdinal(a.ParticipantId, b.ParticipantId));
			return list;
		}

		public Participant GetSelf()
		{
			return m_room != null ? m_room.Self : MakeSelf();
		}

		public bool IsRoomConnected()
		{
			return m_room != null && m_room.Other != null;
		}

		public void LeaveRoom()
		{
			if (m_room == null) return;
			RealTimeMultiplayerListener listener = m_room.Listener;
			Close(ref m_room);
			Listen();
			listener.OnLeftRoom();
		}

		static void Close(ref Room room)
		{
			if (room == null) return;
			room.Closed = true;
			room.Socket.Close();
			room = null;
		}

		internal void Reset()
		{
			Close(ref m_room);
			Close(ref m_lobby);
			m_invitations = null;
			m_lastInvitation = null;
		}

		internal void Register(InvitationReceivedDelegate invitations)
		{
			m_invitations = invitations;
			if (m_room == null) Listen();
		}

		void Listen()
		{
			if (m_lobby != null || m_invitations == null) return;
			Room lobby = new Room();
			if (Bind(lobby, "invitations", LobbyLoop)) m_lobby = lobby;
		}

		// Background thread: hands the invitations that arrive outside a room to the frame thread.
		void LobbyLoop(Room lobby)
		{
			while (!lobby.Closed)
			{
				try
				{
					IPEndPoint from = null;
					byte[] d = lobby.Socket.Receive(ref from);
					if (d.Length == 0 || d[0] != 'I') continue;
					string[] p = Encoding.UTF8.GetString(d, 1, d.Length - 1).Split(new char[] { '|' }, 3);
					if (p.Length == 3) Host.Post(() => Invited(lobby, p[0], new Participant { ParticipantId = p[1], DisplayName = p[2], AvatarURL = "" }));
				}
				catch (SocketException) { }   // receive timeout, or the socket was closed
				catch (ObjectDisposedException) { }
			}
		}

		void Invited(Room lobby, string id, Participant inviter)
		{
			if (lobby != m_lobby || id == m_lastInvitation) return;
			m_lastInvitation = id;
			m_invitations(new Invitation { InvitationId = id, Inviter = inviter }, true);   // accepted from the notification
		}

		static Participant MakeSelf()
		{
			return new Participant { ParticipantId = Social.localUser.id, DisplayName = Social.localUser.userName, AvatarURL = "" };
		}

		static int Port(string name, int fallback)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? fallback : int.Parse(v);
		}
	}
}
