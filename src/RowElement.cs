/*
 * Fills one leaderboard row's texts from a data entry and tints its background by row index.
 * Highlight starts a pulse that Update applies every frame, and Skip turns the row into an
 * ellipsis placeholder.
 */
using UnityEngine;

public class RowElement : MonoBehaviour
{
	public GUIText NumberText;
	public GUIText NameText;
	public GUIText ScoreText;

	private bool m_bHighlighted;
	private Color m_color;
	private float m_fAlpha = 1f;

	public void Init(MultiplayerManager.LeaderboardData rowData)
	{
		NumberText.text = string.Empty + rowData.Index + ".";
		NameText.text = string.Empty + rowData.Name;
		ScoreText.text = string.Empty + rowData.Score;

		m_color = ThemeManager.GetInstance().AlternativeColors[0];
		// Even indices get 0.4 alpha and odd ones full alpha.
		guiTexture.color = new Color (m_color.r, m_color.g, m_color.b, rowData.Index % 2 == 0 ? 0.4f : 1f);

		// "10." is three characters, so rows from index 10 up get half-size numbers.
		if (NumberText.text.Length > 2)
		{
			NumberText.fontSize = NumberText.fontSize / 2;
		}
		NumberText.color = ScoreText.color = NameText.color = Color.white;
	}

	public void Highlight()
	{
		m_bHighlighted = true;
	}

	public void Update()
	{
		if (m_bHighlighted)
		{
			m_fAlpha = Mathf.PingPong(Time.time * 0.3f, 0.1f);
			guiTexture.color = new Color (m_color.r, m_color.g, m_color.b, 0.3f + m_fAlpha);
		}
	}

	public void Skip()
	{
		GetComponent<GUITexture>().enabled = false;
		NumberText.enabled = ScoreText.enabled = false;
		NameText.text = "...";
	}
}
