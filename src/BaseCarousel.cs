/*
 * Lays out spawned card objects in a horizontal row and slides them each frame so that the card at
 * m_nIndex sits at the origin at full scale. AddItem spawns cards from ItemTemplate, Update
 * animates them and marks the selection, HandleSwipe moves the index, and HandlePress triggers the
 * selected card.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseCarousel : BaseScreen
{
	private static float AnimationSpeed = 0.15f;
	private static float DistanceBetweenCards = 4f;

	public GameObject ItemTemplate;

	private List<GameObject> m_arrItems;
	protected int m_nIndex = 0;

	private int m_nInputTimer;
	
	private Rect m_textRect;
	
	private GUIStyle m_labelStyle;
	private float m_fAlpha = 1f;

	public override void Awake()
	{
		m_arrItems = new List<GameObject>();
		m_textRect = new Rect(Screen.width * 0.2f, Screen.height * 0.75f, Screen.width * 0.6f, Screen.height * 0.2f);

		base.Awake();
	}
	
	protected GameObject AddItem(string name, object data)
	{
		GameObject item = Instantiate(ItemTemplate) as GameObject;
		// Spawn spacing (5) differs from resting spacing (4), so new cards glide into place over
		// the next frames.
		item.transform.position = new Vector3(5 * m_arrItems.Count, 0, 0);
		item.transform.localScale = Vector3.one * 0.8f;
		item.SendMessage("Init", data);
		m_arrItems.Add(item);
		return item;
	}
	
	public virtual void Update()
	{
		m_nInputTimer--;
		
		// With no items this clamps to -1, so HandlePress checks for items first.
		m_nIndex = Mathf.Clamp(m_nIndex, 0, m_arrItems.Count - 1);
		int counter = 0;
		
		foreach (GameObject go in m_arrItems)
		{
			Vector3 pos = new Vector3(DistanceBetweenCards * (counter - m_nIndex), 0, 0);
			float distance = Vector3.Distance(pos, go.transform.position);

			// Step grows with distance: a card 2 units away moves 0.15 × 3 = 0.45 units this
			// frame.
			go.transform.position = Vector3.MoveTowards(go.transform.position, pos, AnimationSpeed * (1 + distance));
			
			Vector3 scale = counter == m_nIndex ? Vector3.one * 1f : Vector3.one * 0.8f;
			go.transform.localScale = Vector3.MoveTowards(go.transform.localScale, scale, AnimationSpeed * 0.1f * (1 + distance));

			CarouselItem item = m_arrItems[counter].GetComponent<CarouselItem>();
			item.Selected = counter == m_nIndex ? true : false;
			counter++;
		}
	}

	public virtual void OnGUI()
	{
	}

	public override void HandlePress(int index)
	{
		if (m_arrItems.Count > 0) m_arrItems[m_nIndex].GetComponent<CarouselItem>().Select();
	}

	public override void HandleSwipe(ScreenManager.SwipeDirection dir)
	{
		// A swipe sets the timer to 15 and Update decrements it once per frame, so further swipes
		// are ignored for about 15 frames.
		if (m_nInputTimer > 0)
		{
			return;
		}
		foreach (GameObject go in m_arrItems)
		{
			go.GetComponent<CarouselItem>().PositionChanged();
		}

		if (dir == ScreenManager.SwipeDirection.Left)
		{
			m_nInputTimer = 15;
			// The index is not bounded here; Update clamps it on the next frame.
			m_nIndex++;
		}

		if (dir == ScreenManager.SwipeDirection.Right)
		{
			m_nInputTimer = 15;
			m_nIndex--;
		}
	}
}
