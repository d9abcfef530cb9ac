using UnityEngine;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Persistent singleton holding the themes read from Resources "themes" and the colours and
/// backgrounds of the current one (PlayerPrefs "THEME", else the first theme).
/// </summary>
public class ThemeManager : MonoBehaviour {
	public Color[] Colors, TextColors, BackgroundColors, AlternativeColors;
	public Sprite Background, GamePlayBackground;
	public string Id;

	private static ThemeManager s_instance;

	private Theme[] m_arrThemes;
	private bool m_bInitiated = false;

	public static ThemeManager GetInstance() {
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

	/*******************************************************/
	/* INIT
	 * loads every theme and applies the saved one; done runs once
	 */
	/*******************************************************/
	public void Init(Util.GenericCallback done) {
		LoadThemes();

		// Every theme loads its thumbnails, since the shop and the end screen show any of them.
		foreach (Theme theme in m_arrThemes) {
			theme.Init(this);
		}

		Theme current = FindTheme(PlayerPrefs.GetString("THEME", string.Empty));
		if (current == null && m_arrThemes.Length > 0) {
			current = m_arrThemes[0];
		}

		if (current == null) {
			done();
			return;
		}

		ApplyTheme(current, done);
	}

	private void LoadThemes() {
		List<Theme> arrThemes = new List<Theme>();

		TextAsset file = (TextAsset)Resources.Load(ConstantManager.THEME_PATH, typeof(TextAsset));
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(file.text);

		// <theme id name tag description price new template background gameplay thumbnail thumbshot>
		//     <colors/> <textcolors/> <backgroundcolors/> <alternativecolors/>   (hex lists, comma separated)
		foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
			if (node.NodeType != XmlNodeType.Element) {
				continue;
			}

			Theme theme = new Theme(node.Attributes["template"].Value, node.Attributes["tag"].Value,
				node.Attributes["background"].Value, node.Attributes["gameplay"].Value,
				node.Attributes["thumbnail"].Value, node.Attributes["thumbshot"].Value);

			theme.Id = node.Attributes["id"].Value;
			theme.Name = node.Attributes["name"].Value;
			theme.Description = node.Attributes["description"].Value;
			theme.Price = int.Parse(node.Attributes["price"].Value);
			theme.NewTheme = node.Attributes["new"] != null && bool.Parse(node.Attributes["new"].Value);
			theme.Colors = ParseColors(node["colors"]);
			theme.TextColors = ParseColors(node["textcolors"]);
			theme.BackgroundColors = ParseColors(node["backgroundcolors"]);
			theme.AlternativeColors = ParseColors(node["alternativecolors"]);
			theme.Bought = PlayerPrefs.GetInt("THEME_" + theme.Id, 0) == 1;

			arrThemes.Add(theme);
		}

		m_arrThemes = arrThemes.ToArray();
	}

	private static Color[] ParseColors(XmlNode node) {
		string[] arrHex = node.InnerText.Split(',');
		Color[] arrColors = new Color[arrHex.Length];

		for (int i = 0; i < arrHex.Length; i++) {
			arrColors[i] = Util.FromHex(arrHex[i].Trim());
		}

		return arrColors;
	}

	private Theme FindTheme(string id) {
		foreach (Theme theme in m_arrThemes) {
			if (theme.Id == id) {
				return theme;
			}
		}

		return null;
	}

	/// <summary>
	/// Loads the theme's remaining art, then makes it current and calls done.
	/// </summary>
	private void ApplyTheme(Theme theme, Util.GenericCallback done) {
		theme.Apply(this, delegate() {
			Id = theme.Id;
			Colors = theme.Colors;
			TextColors = theme.TextColors;
			BackgroundColors = theme.BackgroundColors;
			AlternativeColors = theme.AlternativeColors;
			Background = theme.Background;
			GamePlayBackground = theme.GameplayBackground;
			m_bInitiated = true;

			done();
		});
	}

	public bool IsInitiated() {
		return m_bInitiated;
	}

	public Theme[] GetThemes() {
		return m_arrThemes;
	}

	/// <summary>
	/// Makes another theme current and saves it. done runs on every path, and never before the next
	/// frame, so the caller's input lock is in place first.
	/// </summary>
	public void SelectTheme(string id, Util.GenericCallback done) {
		Theme theme = FindTheme(id);
		if (theme == null) {
			StartCoroutine(CallNextFrame(done));
			return;
		}

		PlayerPrefs.SetString("THEME", id);
		ApplyTheme(theme, delegate() {
			StartCoroutine(CallNextFrame(done));
		});
	}

	private IEnumerator CallNextFrame(Util.GenericCallback done) {
		yield return null;

		done();
	}
}
