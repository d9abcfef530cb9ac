using UnityEngine;
using System;
using System.Collections;

using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;

/// <summary>
/// Persistent singleton for the Google Play Games sign-in, the friend-match invitations and the
/// opponent's avatar.
/// </summary>
public class GoogleManager : MonoBehaviour {

	private static GoogleManager s_instance;

	// True while a sign-in runs; IntroMenu waits on it.
	private bool m_bLoggingIn = false;

	public static GoogleManager GetInstance() {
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

	private void Start() {
		if (s_instance != this) return;

		// A player who signed in on an earlier run is signed in again silently.
		if (Util.HasConnection() && AchievementManager.GetInstance().Get("G+_CONNECT") > 0) {
			Login();
		}
	}

	public bool LoggingIn() {
		return m_bLoggingIn;
	}

	public void Login() {
		m_bLoggingIn = true;
		Social.localUser.Authenticate(delegate(bool success) {
			m_bLoggingIn = false;
			if (success) {
				AchievementManager.GetInstance().Track("G+_CONNECT", 1, AchievementManager.TargetType.Overwrite);
				PlayGamesPlatform.Instance.RegisterInvitationDelegate(OnInvitationReceived);
			}
		});
	}

	/// <summary>
	/// An invitation the player accepted from the notification starts a friend match, which joins the
	/// inviter's room. Others are left alone: the game has no screen for them. So is one that comes
	/// while a match is already under way (e.g. both players pressed "Play a friend").
	/// </summary>
	private void OnInvitationReceived(Invitation invitation, bool shouldAutoAccept) {
		if (!shouldAutoAccept || Application.loadedLevelName == "Multiplayer") return;
		DebugManager.Print("GoogleManager::OnInvitationReceived() " + invitation.Inviter.DisplayName);
		MultiplayerLogic.InvitationId = invitation.InvitationId;
		MultiplayerLogic.Mode = MultiplayerManager.MultiplayerMode.PlayFriend;
		ScreenManager.GetInstance().Go("Multiplayer");
	}

	/// <summary>
	/// True when signed in; otherwise offers to sign in and returns false.
	/// </summary>
	public bool CheckWithPopup() {
		if (Social.localUser.authenticated) {
			return true;
		}

		PopupManager.Show("TXT_MENU_ONLINE",
		                  new object[] { "CONL", "CONR", "TXT_POPUP_CONNECT_GOOGLE" },
		                  new string[] { "NO", "CONNECT" },
		                  new PopupManager.PopupCallback[] { null, Login },
		                  0,
		                  PopupManager.PopupType.IMAGES_AND_TEXT);
		return false;
	}

	/// <summary>
	/// Loads a participant's picture into MultiplayerManager.OpponentAvatar (key "opponent") or
	/// UserAvatar. Without a picture the avatar stays null and the UI keeps its colour.
	/// </summary>
	public void LoadAvatar(string participantId, string key) {
		bool opponent = key == "opponent";
		if (opponent) {
			MultiplayerManager.GetInstance().OpponentAvatar = null;
		}
		else {
			MultiplayerManager.GetInstance().UserAvatar = null;
		}

		foreach (Participant participant in PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants()) {
			if (participant.ParticipantId == participantId && !String.IsNullOrEmpty(participant.AvatarURL)) {
				StartCoroutine(DownloadAvatar(participant.AvatarURL, opponent));
			}
		}
	}

	private IEnumerator DownloadAvatar(string url, bool opponent) {
		WWW webRequest = new WWW(url);
		yield return webRequest;

		if (!String.IsNullOrEmpty(webRequest.error) || webRequest.texture == null) {
			yield break;
		}

		Texture2D texture = webRequest.texture;
		Sprite avatar = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), 0.5f * Vector2.one);
		if (opponent) {
			MultiplayerManager.GetInstance().OpponentAvatar = avatar;
		}
		else {
			MultiplayerManager.GetInstance().UserAvatar = avatar;
		}
	}
}
