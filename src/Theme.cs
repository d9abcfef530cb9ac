/*
 * Holds one theme's metadata and loads its sprites in the background, calling back once a batch is
 * complete. Init requests the two shop images and Apply requests the two shape templates and two
 * backgrounds. Each request runs as a coroutine on the given MonoBehaviour and looks in bundled
 * Resources first, then a file at the path, then a saved copy under persistentDataPath, then the
 * remote server. m_nExpected counts outstanding requests. Every request path ends in exactly one
 * IncreaseDownloads call, and when the count reaches zero the loaded sprites are copied into the
 * public fields and the callback fires.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/*******************************************************/
/* THEME CLASS
 * contains all the properties of a single theme
 */
/*******************************************************/

public class Theme {
	/// <summary>
	/// Number of texture requests still pending; raised by Init and Apply, lowered once per
	/// finished request.
	/// </summary>
	private int 								m_nExpected;
	/// <summary>
	/// Only Apply sets this, so an Init batch finishing with no prior Apply just fills the sprite
	/// fields.
	/// </summary>
	private Util.GenericCallback 				m_callback;

	/*******************************************************/
	/* THEME PROPERTIES
	 * contains all the properties of a single theme
	 */
	/*******************************************************/
	public string 								Id;
	public string 								Name;
	public string 								Tag;
	public string 								Description;
	public Color[] 								TextColors;
	public Color[] 								Colors;
	public Color[] 								BackgroundColors;
	public Color[] 								AlternativeColors;
	public Sprite 								LeftTemplate;
	public Sprite 								RightTemplate;
	public Sprite 								Background;
	public Sprite 								Thumbnail;
	public Sprite 								ThumbShot;
	public Sprite 								GameplayBackground;
	public int 									Price;
	public bool 								Bought;
	public bool 								NewTheme;
	private string 								m_strTemplate;
	private string 								m_strBackground;
	private string 								m_strThumbnail;
	private string 								m_strThumbShot;
	private string 								m_strGameplay;
	/// <summary>
	/// Loaded sprites by key ("thumbnail", "template_left" and so on); IncreaseDownloads reads
	/// these keys.
	/// </summary>
	public Dictionary<string, Sprite> 			m_arrSprites;

	/*******************************************************/
	/* INIT
	 * Theme class constructor
	 */
	/*******************************************************/
	public Theme(string templateString, string tagString, string backgroundString, string gameplayString, string thumbnailString, string thumbShotString) {
		m_strTemplate 	= templateString;
		Tag 			= tagString;
		m_strBackground = backgroundString;
		m_strThumbnail 	= thumbnailString;
		m_strThumbShot 	= thumbShotString;
		m_strGameplay 	= gameplayString;

		// initialize sprite dictionary
		m_arrSprites = new Dictionary<string, Sprite>();
	}


	/*******************************************************/
	/* INIT SPRITES
	 * grab the resources needed for the shop window
	 */
	/*******************************************************/
	public void Init(MonoBehaviour parent) {
		// Two requests follow, so the counter goes up by two before either can finish.
		m_nExpected 						+= 2;
		TryDownloadTexture(parent, "thumbnail", "thumbnails/" + m_strThumbnail);
		TryDownloadTexture(parent, "thumbshot", "thumbshots/" + m_strThumbShot);
	}


	/*******************************************************/
	/* APPLY
	 * grab the rest of the resources, and notify
	 */
	/*******************************************************/
	public void Apply(MonoBehaviour parent, Util.GenericCallback callback) {
		// Four requests follow; for example the counter goes 0 to 4, and the callback runs when
		// the fourth one completes.
		m_nExpected 						+= 4;
		m_callback							= callback; 
		TryDownloadTexture(parent, "template_left", "shapes/" + m_strTemplate + "_left");
		TryDownloadTexture(parent, "template_right", "shapes/" + m_strTemplate + "_right");
		TryDownloadTexture(parent, "background", "backgrounds/" + m_strBackground);
		TryDownloadTexture(parent, "gameplayBackground", "backgrounds/" + m_strGameplay);
	}

	private void TryDownloadTexture(MonoBehaviour parent, string key, string path) {

		// A sprite already loaded still counts as a finished request, keeping m_nExpected
		// balanced.
		if(m_arrSprites.ContainsKey(key) && m_arrSprites[key] != null) {
			IncreaseDownloads();
			// texture already downloaded
			return;
		}

		parent.StartCoroutine(DownloadTexture(key, path));
	}

	public IEnumerator DownloadTexture(string key, string path) {
		string localPath 					= path;
		string webPath 						= "https://cdn.example/config/swipey/themes/" + path + ".png";
		string docPath 						= Application.persistentDataPath + "/Resources/" + path + ".png";
		
		// see if we can serve the local texture
		Texture2D texture 					= Resources.Load<Texture2D>(localPath);
		
		if(texture != null) {
			// push it to the sprites array, and count the download as done
			m_arrSprites.Add(key, Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f));
			IncreaseDownloads();
			yield break;
		}
		
		// download the texture
		if(File.Exists(localPath)) {
			// A file at the raw path takes priority over the copy saved under persistentDataPath,
			// and both take priority over the network.
			webPath 							= "file:///" + localPath; 
		}
		else if(File.Exists(docPath)) {
			webPath 							= "file:///" + docPath; 
		}
		
		WWW webRequest 						= new WWW(webPath);
		
		yield return webRequest;
		
		// A failed request still counts as done; its key is left without a sprite and the matching
		// public field keeps its earlier value.
		if(webRequest.error != string.Empty && webRequest.error != null) {
			IncreaseDownloads();
			yield break;
		}
		
		string directory 					= docPath;
		// Strips the file name, e.g. ".../Resources/thumbnails/a.png" becomes
		// ".../Resources/thumbnails".
		directory 							= directory.Substring(0, directory.LastIndexOf("/"));
		
		// create directory if it doesn't exist
		if(!Directory.Exists(directory)) {
			Directory.CreateDirectory(directory);
		}
		
		// The downloaded bytes are saved so later runs find them through docPath instead of the
		// network.
		File.WriteAllBytes(docPath, webRequest.bytes);
		
		// real assets
		texture 							= webRequest.texture;
		
		// make sure the texture is not null
		if(texture != null) {
			Sprite webSprite 					= Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);

			// Replaces an existing entry, for example a null left in the dictionary, rather than
			// adding a duplicate key.
			if(m_arrSprites.ContainsKey(key)) {
				m_arrSprites[key] 					= webSprite;
			}
			else{
				m_arrSprites.Add(key, webSprite);
			}

			DebugManager.Assert(m_arrSprites[key] != null, webRequest.url);
		}
		
		IncreaseDownloads();
	}
	
	private void IncreaseDownloads() {
		m_nExpected 						-= 1;

		// all downloads complete
		if(m_nExpected == 0) {
			string[] arrKeys 					= new string[m_arrSprites.Count];
			m_arrSprites.Keys.CopyTo(arrKeys, 0);
			
			if(m_arrSprites.ContainsKey("thumbnail")) {
				Thumbnail 						= m_arrSprites["thumbnail"];
			}

			if(m_arrSprites.ContainsKey("thumbshot")) {
				ThumbShot 						= m_arrSprites["thumbshot"];
			}
			
			if(m_arrSprites.ContainsKey("template_left")) {
				LeftTemplate 					= m_arrSprites["template_left"];
			}
			
			if(m_arrSprites.ContainsKey("template_right")) {
				RightTemplate				 	= m_arrSprites["template_right"];
			}
			
			if(m_arrSprites.ContainsKey("background")) {
				Background 						= m_arrSprites["background"];
			}

			if(m_arrSprites.ContainsKey("gameplayBackground")) {
				GameplayBackground 				= m_arrSprites["gameplayBackground"];
			}

			if(m_callback != null) {
				m_callback();
			}
		}
	}

	/*******************************************************/
	/* TO STRING
	 * debugging
	 */
	/*******************************************************/
	public override string ToString() {
		return "THEME(" + Id + ", " + Name + ", " + Price + ", " + Bought + ")";
	}
}
