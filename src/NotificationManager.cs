/*
 * Receives GameThrive push notifications, stores their payload on one persistent instance and
 * shows a popup once the main screen is active. HandleNotification runs as the GameThrive callback
 * and fills the instance fields. Update polls each frame and, when a popup is pending on
 * "MainScreen", shows it and clears the text fields. The popup button calls CompleteNotification,
 * which navigates and pays the coin reward. Awake must run before any notification arrives,
 * because the handler writes through the static instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NotificationManager : MonoBehaviour {
	public string AppKey = "YOUR_GAMETHRIVE_APP_ID";
	public string AndroidKey = "YOUR_GOOGLE_PROJECT_NUMBER";
	private static NotificationManager instance = null;

	public static NotificationManager GetInstance( ) {
		return instance;
	}

	void Awake( ) {
		// The first instance survives scene loads; later copies destroy this component and return
		// before Init, so GameThrive is initialised only by the surviving instance.
		if( instance == null ) {
			instance = this;
			DontDestroyOnLoad( this );
		} else {
			DestroyImmediate( this );
			return;
		}

		GameThrive.Init( AppKey, AndroidKey, HandleNotification );
	}

	public enum NotificationType {
		None,
		Info,
		Coins,
	};

	static void HandleNotification ( string message, Dictionary<string, object> additionalData, bool isActive ) {
		// Payloads without a "type" key are ignored; the type string must match an enum name
		// exactly, e.g. "Coins".
		if( additionalData.ContainsKey( "type" ) ) {
			string typeString = ( string ) additionalData["type"];
			NotificationType type = ( NotificationType ) Enum.Parse( typeof( NotificationType ), typeString );

			// The plain message is stored first so a "message" entry in the extra data can replace
			// it below.
			instance.m_strMessage = message;
			instance.m_notificationType = type;
			instance.m_bShowPopup = true;

			switch( type ) {
			case NotificationType.Coins:
				if( additionalData.ContainsKey( "value" ) ) {
					string strValue = ( string ) additionalData["value"];
					// A "value" of "50" sets a reward of 50 coins.
					instance.m_nCoinReward = int.Parse( strValue );
				}
				// Coin notifications fall through to read the same title, message, destination and
				// image fields as Info ones.
				goto case NotificationType.Info;

			case NotificationType.Info:
				if( additionalData.ContainsKey( "title" ) ) {
					instance.m_strTitle = ( string ) additionalData["title"];
				}

				if( additionalData.ContainsKey( "message" ) ) {
					instance.m_strMessage = ( string ) additionalData["message"];
				}
				
				if( additionalData.ContainsKey( "destination" ) ) {
					instance.m_strDestination = ( string ) additionalData["destination"];
				}

				if( additionalData.ContainsKey( "imgleft" ) ) {
					instance.m_strImgL = (string) additionalData["imgleft"];
				}

				if( additionalData.ContainsKey( "imgright" ) ) {
					instance.m_strImgR = ( string ) additionalData["imgright"];
				}
				break;

			case NotificationType.None:
			default:
				instance.m_bShowPopup = false;
				break;
			}
		}
	}

	private bool m_bShowPopup = false;
	private int m_nCoinReward = 0;
	private string m_strTitle;
	private string m_strMessage;
	private string m_strDestination;
	private string m_strImgL;
	private string m_strImgR;
	private NotificationType m_notificationType = NotificationType.None;

	public void Update( ) {
		//NOTE: hack fix to notifications opening while not in mainscreen
		if( m_bShowPopup && ScreenManager.GetInstance().GetScreenName() == "MainScreen"  ) {
			switch( m_notificationType ) {
			case NotificationType.Coins:
				PopupManager.Show( m_strTitle.NL(), new object[]{ string.Empty, "$c|" + m_nCoinReward, m_strMessage.NL() }, new string[] {"ACCEPT"}, new PopupManager.PopupCallback[] {CompleteNotification}, 0, PopupManager.PopupType.TEXT_AND_PRICE );
				break;

			case NotificationType.Info:
				// Without a left image, the single-image layout shows only the right image.
				if( string.IsNullOrEmpty( m_strImgL ) ) {
					PopupManager.Show( m_strTitle.NL(), new object[]{  m_strImgR, m_strMessage.NL() }, new string[] {"GO_THERE"}, new PopupManager.PopupCallback[] {CompleteNotification}, 0, PopupManager.PopupType.IMAGE_TEXT );
				} else {
					PopupManager.Show( m_strTitle.NL(), new object[]{ m_strImgL, m_strImgR, m_strMessage.NL() }, new string[] {"GO_THERE"}, new PopupManager.PopupCallback[] {CompleteNotification}, 0, PopupManager.PopupType.IMAGE_IMAGE_TEXT );
				}
				break;
			}

			// Destination and coin reward are kept here because CompleteNotification still needs
			// them after the popup is dismissed.
			m_strMessage = string.Empty;
			m_strTitle = string.Empty;
			m_strImgL = m_strImgR = null;
			m_bShowPopup = false;
		}
	}

	private void CompleteNotification() {
		if( m_strDestination != null ) {
			ScreenManager.GetInstance().Go(m_strDestination );
			m_strDestination = null;
		}

		// The reward is reset after being added, so only one payout happens per notification.
		UserManager.AddCoins( m_nCoinReward );
		m_nCoinReward = 0;
	}
}
