/*
 * Drives one carousel card. While the card is the selected one, a press on its button makes it
 * grow slightly, and a release then calls Select, which shrinks it back. A highlight sprite also
 * sweeps across the button from time to time. The shine timer and the AnimateNow flag are static,
 * so all cards share them and only the selected card advances them. Input is ignored while a popup
 * shows, but the scale animation keeps running. SplitLine and GetTitleFontSize help subclasses lay
 * out their titles.
 */
using System;
using UnityEngine;

public class CarouselItem : MonoBehaviour
{
	public static bool AnimateShine = false;
	private static int TITLE_LENGTH_THRESHOLD = 10;
	private static int TITLE_FONT_SIZE = 40;
	/// <summary>
	/// Counted in 60 Hz frame units, because GrowAnimation subtracts smoothDeltaTime×60; 13 units
	/// is about 0.22 s.
	/// </summary>
	private static float GROW_DURATION = 13;
	
	private static Vector3 SHINE_POS_INCREMENT = new Vector3(0.04f, 0, 0);
	private static Color SHINE_TRANSPARENT = new Color(1, 1, 1, 0);
	private static float SHINE_COL_INCREMENT = 0.03f;
	private static int SHINE_FREQUENCY = 2;
	
	private static int ShineTimer = 0;
	
	public GameObject Button;
	public GameObject ButtonShine;
	public TextMesh Text;
	public GameObject Sticker;
	public GameObject Background;
	
	public bool Selected;
	public bool NoShineForMe;
	
	protected object m_objData;
	
	private float m_fGrowTimer = 0;
	private bool m_bGrowing = false;
	
	private bool m_bButtonWasDown = false;
	private bool m_bShouldSelect = false;
	
	/// <summary>
	/// Shared by every card, so only one shine sweep runs at a time.
	/// </summary>
	private static bool AnimateNow = false;
	
	public virtual void Init(object data)
	{
		m_objData = data;
		
		Background.GetComponent<SpriteRenderer>().color = ThemeManager.GetInstance().AlternativeColors[0];
	}
	
	/// <summary>
	/// Clears any press in progress, so a press that started before the card moved cannot select it
	/// afterwards.
	/// </summary>
	public virtual void PositionChanged()
	{
		m_bButtonWasDown = false;
		m_bShouldSelect = false;
	}
	
	public virtual void Update()
	{
		GrowAnimation();
		
		if (PopupManager.IsShowing())
		{
			return;
		}
		
		if (!Selected)
		{
			// A card scrolled away mid-shine drops its shine.
			if (AnimateShine) ButtonShine.GetComponent<SpriteRenderer>().color = SHINE_TRANSPARENT;
			return;
		}
		
		if (!m_bButtonWasDown && Input.GetMouseButtonDown(0))
		{
			m_bButtonWasDown = true;
			m_bShouldSelect = false;
			
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit2D hit = Physics2D.GetRayIntersection(ray, Mathf.Infinity);
			
			// Selection is armed, and the grow started, only when the press lands on this card's
			// own button collider.
			if (hit.collider != null && hit.collider == Button.collider2D)
			{
				m_bShouldSelect = true;
				
				m_bGrowing = true;
				m_fGrowTimer = GROW_DURATION;
			}
		}
		else if (m_bButtonWasDown && Input.GetMouseButtonUp(0))
		{	
			if (m_bShouldSelect)
			{
				Select();
			}
			
			m_bButtonWasDown = false;
		}
		
		
		if(Selected && AnimateShine && NoShineForMe == false)
		{
			if(AnimateNow == true)
				Shine();
			else
				AnimateNow = ((int)Time.time) % SHINE_FREQUENCY == 0;
		}
		else if(AnimateShine)
		{
			if(ButtonShine.GetComponent<SpriteRenderer>().color.a > 0)
				ButtonShine.GetComponent<SpriteRenderer>().color = SHINE_TRANSPARENT;
		}
	}
	
	private void GrowAnimation()
	{
		if (m_fGrowTimer > 0.0f)
		{
			if (!Selected)
			{
				// A card that loses selection mid-animation snaps back to normal scale at once.
				m_fGrowTimer = 0.0f;
				transform.localScale = Vector3.one * 1.0f;
				return;
			}
			
			m_fGrowTimer -= Time.smoothDeltaTime * 60.0f;
			// While growing, scale eases from 1.0 to 1.04; after Select it eases from 1.04 back to
			// 1.0 over the same span.
			float scale = m_bGrowing ? Util.EaseInOut(GROW_DURATION - m_fGrowTimer, 1.0f, 0.04f, GROW_DURATION) : Util.EaseInOut(GROW_DURATION - m_fGrowTimer, 1.0f + 0.04f, -0.04f, GROW_DURATION);
			transform.localScale = Vector3.one * scale;	
		}
	}
	
	public virtual void Select()
	{
		m_bGrowing = false;
		m_fGrowTimer = GROW_DURATION;
	}
	
	/// <summary>
	/// Recursively splits text at the nearest space at or before its middle until each piece is
	/// shorter than threshold. If there is no space at or before the middle, the text is returned
	/// unchanged. For example, "Hello big world" with threshold 10 has 'i' at the middle index 7;
	/// stepping back to the space at 5 gives "Hello" and "big world", joined by a newline.
	/// </summary>
	protected string SplitLine(string text, int threshold)
	{
		if (text.Length < threshold)
		{
			return text;
		}
		
		int index = text.Length / 2;
		
		while (!text.Substring(index, 1).Equals(" "))
		{
			if (index > 0)
			{
				index -= 1;
			}
			else
			{
				return text;
			}
		}
		
		string firstHalf = text.Substring(0, index + 1);
		string secondHalf = text.Substring(index + (text.Substring(index + 1, 1).Equals(" ") ? 2 : 1));
		
		firstHalf = SplitLine(firstHalf, threshold);
		secondHalf = SplitLine(secondHalf, threshold);
		
		return firstHalf.Trim() + "\n" + secondHalf.Trim();
	}
	
	protected int GetTitleFontSize(string title)
	{
		// Font size scales inversely with title length around 10 characters: a 10-character title
		// gives 40, 20 characters give 20, and 5 give 80.
		return (int)(TITLE_FONT_SIZE * ((float)TITLE_LENGTH_THRESHOLD / title.Length));
	}
	
	private void Shine()
	{
		ShineTimer++;
		
		// Once the shine is more than 2 units past the button centre, it is hidden, parked 1 unit
		// left of centre, and the shared cycle ends.
		if(ButtonShine.transform.position.x > Button.transform.position.x + 2f)
		{
			ButtonShine.GetComponent<SpriteRenderer>().color = SHINE_TRANSPARENT;
			ButtonShine.transform.position = new Vector3(Button.transform.position.x - 1f, ButtonShine.transform.position.y, ButtonShine.transform.position.z);
			
			ShineTimer = 0;
			AnimateNow = false;
		}
		else
		{
			ButtonShine.transform.position += SHINE_POS_INCREMENT;
			
			Color currentColor = ButtonShine.GetComponent<SpriteRenderer>().color;
			// Alpha rises by 0.03 per frame until the shine passes the button centre and then
			// falls, so the sweep fades in and then out.
			ButtonShine.GetComponent<SpriteRenderer>().color = new Color(currentColor.r, currentColor.g, currentColor.b, currentColor.a + (ButtonShine.transform.position.x <= Button.transform.position.x ? SHINE_COL_INCREMENT : -SHINE_COL_INCREMENT));
		}
	}
}
