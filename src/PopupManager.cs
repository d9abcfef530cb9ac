using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Persistent singleton that shows one modal popup at a time, drawn in OnGUI above everything else.
/// A popup has a localised title, content items (images, coin amounts, texts) and a row of buttons;
/// a button closes the popup and then runs its callback.
/// </summary>
public class PopupManager : MonoBehaviour {
	private static PopupManager instance;
	
	public delegate void PopupCallback();
	
	/// <summary>
	/// The layout the caller asked for. Every type is drawn with the same layout: images in a row,
	/// then coin amounts and texts, one per line.
	/// </summary>
	public enum PopupType
	{
		IMAGES_AND_TEXT,
		IMAGE_AND_TEXT,
		IMAGE_AND_PRICE,
		TEXT_AND_PRICE,
		IMAGE_TEXT,
		IMAGE_IMAGE_TEXT,
		FUNNY_TEXTS,
		BUTTON_IN_TITLE,
		ACHIEVEMENT,
		CONTINUEPLAYING,
		PAYMENTCONTINUEPLAYING
	}
	
	/// <summary>
	/// One content line: an image, a coin amount (coin image and text) or a text.
	/// </summary>
	private class PopupItem
	{
		public Texture2D Image;
		public string Text;
	}
	
	// "$c|N" and "$C|N" are coin amounts; ("c|N").NL() is the same "$c|N".
	private const string COIN_CODE = "$c|";
	private const string COIN_CODE_ALT = "$C|";
	private const string NO_LOCALIZATION = "$";
	// Image codes such as "DIE" load Resources "popup/DIE".
	private const string IMAGE_PATH = "popup/";
	// Not "popup/coin": asset names ignore case, so it would be the same file as "popup/COIN".
	private const string COIN_IMAGE = "popup/coin_icon";
	
	private bool m_bShowing;
	private string m_strTitle;
	private List<PopupItem> m_arrItems;
	private string[] m_arrButtons;
	private PopupCallback[] m_arrCallbacks;
	private int m_nDefaultButton;
	private Texture2D m_texCoin;
	
	//***Monobehaviours***
	void Awake()
	{
		if ( instance == null )
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);			//delete the newly loaded one
			return;
		}
		
		DontDestroyOnLoad(this);
		m_texCoin = Resources.Load(COIN_IMAGE, typeof(Texture2D)) as Texture2D;
	}
	
	void OnGUI()
	{
		if ( m_bShowing == false )
		{
			return;
		}
		
		GUI.depth = (int)ConstantManager.GUIDepth.POPUP;
		GUI.skin = ScreenManager.GetInstance().GetDefaultSkin();
		GUIStyle labelStyle = GUI.skin.GetStyle("label");
		GUIStyle buttonStyle = GUI.skin.GetStyle("button");
		
		// 50 pixels on the 800-pixel reference screen.
		float unit = Screen.height / 16.0f;
		Rect box = new Rect(Screen.width * 0.1f, Screen.height * 0.2f, Screen.width * 0.8f, Screen.height * 0.6f);
		
		float centerX = box.x + box.width * 0.5f;
		
		GUI.Label(new Rect(box.x, box.y, box.width, unit), m_strTitle, labelStyle);
		
		float y = box.y + unit * 1.5f;
		int index = 0;
		while ( index < m_arrItems.Count )
		{
			PopupItem item = m_arrItems[index];
			if ( item.Image != null && item.Text == null )
			{
				// Consecutive images share one centred row.
				int count = 1;
				while ( index + count < m_arrItems.Count && m_arrItems[index + count].Image != null && m_arrItems[index + count].Text == null )
				{
					count++;
				}
				float size = unit * 2;
				float x = centerX - (count * size + (count - 1) * unit * 0.5f) * 0.5f;
				for ( int i = 0; i < count; i++ )
				{
					GUI.DrawTexture(new Rect(x + i * (size + unit * 0.5f), y, size, size), m_arrItems[index + i].Image);
				}
				y += size + unit * 0.5f;
				index += count;
				continue;
			}
			
			if ( item.Image != null )
			{
				// Coin amount: the coin image left of the centre, the amount right of it.
				GUI.DrawTexture(new Rect(centerX - unit, y, unit, unit), item.Image);
				GUI.Label(new Rect(centerX + unit * 0.2f, y, box.width * 0.5f - unit * 0.2f, unit), item.Text, labelStyle);
				y += unit * 1.2f;
			}
			else if ( item.Text != null )
			{
				GUI.Label(new Rect(box.x, y, box.width, unit * 2), item.Text, labelStyle);
				y += unit * 2;
			}
			index++;
		}
		
		float buttonWidth = box.width / m_arrButtons.Length;
		for ( int i = 0; i < m_arrButtons.Length; i++ )
		{
			Rect buttonRect = new Rect(box.x + i * buttonWidth + unit * 0.1f, (box.y + box.height) - unit * 1.5f, buttonWidth - unit * 0.2f, unit * 1.2f);
			string label = m_arrButtons[i];
			bool coin = IsCoin(label);
			
			if ( GUI.Button(buttonRect, coin ? label.Substring(COIN_CODE.Length) : label.L(), buttonStyle) )
			{
				// A callback may open the next popup, so nothing of this one is drawn after it.
				Execute(i);
				return;
			}
			if ( coin )
			{
				GUI.DrawTexture(new Rect(buttonRect.x + unit * 0.1f, buttonRect.y + unit * 0.1f, unit, unit), m_texCoin);
			}
		}
	}
	
	//***Static API***
	/// <summary>
	/// content items: a Texture2D or an image code (Resources "popup/CODE") is an image; "$c|N",
	/// "$C|N" is a coin amount; "" is skipped; a text marked with NL() is shown as it is; any other
	/// string is localised. callbacks may be shorter than buttons or hold null: such a button only
	/// closes the popup. Escape runs defaultButton.
	/// </summary>
	public static void Show( string title, object[] content, string[] buttons, PopupCallback[] callbacks, int defaultButton, PopupType type )
	{
		DebugManager.Print( "PopupManager::Show() " + title + " " + type );
		
		instance.m_strTitle = title.L();
		instance.m_arrItems = new List<PopupItem>();
		foreach ( object entry in content )
		{
			instance.m_arrItems.Add( instance.ToItem(entry) );
		}
		instance.m_arrButtons = buttons;
		instance.m_arrCallbacks = callbacks;
		instance.m_nDefaultButton = defaultButton;
		instance.m_bShowing = true;
	}
	
	/// <summary>
	/// A text popup with one button, which is also the default.
	/// </summary>
	public static void Show( string title, string text, string button, PopupCallback callback )
	{
		Show( title, new object[] { text }, new string[] { button }, new PopupCallback[] { callback }, 0, PopupType.IMAGE_AND_TEXT );
	}
	
	public static bool IsShowing()
	{
		return instance.m_bShowing;
	}
	
	/// <summary>
	/// Closes without running any callback.
	/// </summary>
	public static void Hide()
	{
		instance.m_bShowing = false;
	}
	
	/// <summary>
	/// Acts as a tap on the default button.
	/// </summary>
	public static void ExecuteDefault()
	{
		if ( instance.m_bShowing )
		{
			instance.Execute( instance.m_nDefaultButton );
		}
	}
	
	//***Other functions***
	private void Execute( int button )
	{
		PopupCallback callback = button < m_arrCallbacks.Length ? m_arrCallbacks[button] : null;
		
		// Closed first: the callback may open another popup or go back (ScreenManager.GoBack would
		// only hide a popup that is still showing).
		m_bShowing = false;
		if ( callback != null )
		{
			callback();
		}
	}
	
	private PopupItem ToItem( object entry )
	{
		PopupItem item = new PopupItem();
		string text = entry as string;
		
		if ( entry is Texture2D )
		{
			item.Image = (Texture2D)entry;
		}
		else if ( IsCoin(text) )
		{
			item.Image = m_texCoin;
			item.Text = text.Substring(COIN_CODE.Length);
		}
		else if ( string.IsNullOrEmpty(text) == false )
		{
			if ( text.StartsWith(NO_LOCALIZATION) == false )
			{
				item.Image = Resources.Load(IMAGE_PATH + text, typeof(Texture2D)) as Texture2D;
			}
			if ( item.Image == null )
			{
				item.Text = text.L();
			}
		}
		return item;
	}
	
	private static bool IsCoin( string text )
	{
		return text != null && ( text.StartsWith(COIN_CODE) || text.StartsWith(COIN_CODE_ALT) );
	}
}
