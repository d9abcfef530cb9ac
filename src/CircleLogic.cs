using UnityEngine;

/// <summary>
/// Component of the circle prefab: the main circle, the lives, the colour-change circle and the
/// falling circles. It keeps the colour index and the circle's looks, shows the colour on its
/// SpriteRenderer and animates the growth pulses.
/// The arrow, half halo and magnet looks are child objects shown or hidden by their setters;
/// a split half is drawn half transparent and a wildcard spins through the colours.
/// </summary>
public class CircleLogic : MonoBehaviour {
	// Monochrome powerup: colours come from MC_COLORS.
	public static bool ColorBlind = false;
	// Challenge setting: SameColor is true for different colours.
	public static bool ReversePsychology = false;
	
	// Swiped by the opponent.
	public bool Marked;
	// Preset colour index, shared with the opponent to match its swipes.
	public int Index;
	
	// The looks: the colour-blind arrow, the half halo of stacked lives, the magnet.
	public GameObject Arrow;
	public GameObject HalfHalo;
	public GameObject Magnet;
	
	private int m_nColorIndex;
	
	private bool m_bWildcard;
	private int m_nWildcardTimer;
	private bool m_bBroken;
	private bool m_bRight = true;
	
	private bool m_bGrowingToMax;
	private bool m_bGrowingPaused;
	private bool m_bPulsing;
	private bool m_bPulseUp;
	
	public int ColorIndex
	{
		get { return m_nColorIndex; }
	}
	
	//***Monobehaviours***
	void Update()
	{
		// Steps are per frame at 60 fps and follow Time.timeScale.
		float step = 60 * Time.deltaTime;
		float scale = transform.localScale.x;
		
		if ( m_bGrowingToMax && m_bGrowingPaused == false )
		{
			scale = Mathf.Min(scale + ConstantManager.CIRCLE_TINY_SCALE * step, ConstantManager.CIRCLE_MAX_SCALE);
			m_bGrowingToMax = scale < ConstantManager.CIRCLE_MAX_SCALE;
			SetScale(scale);
		}
		
		if ( m_bPulsing )
		{
			// Up to CIRCLE_MAX_SCALE, then back down to CIRCLE_MIN_SCALE.
			if ( m_bPulseUp )
			{
				scale = Mathf.Min(scale + ConstantManager.CIRCLE_SCALE_INC * step, ConstantManager.CIRCLE_MAX_SCALE);
				m_bPulseUp = scale < ConstantManager.CIRCLE_MAX_SCALE;
			}
			else
			{
				scale = Mathf.Max(scale - ConstantManager.CIRCLE_SCALE_INC * step, ConstantManager.CIRCLE_MIN_SCALE);
				m_bPulsing = scale > ConstantManager.CIRCLE_MIN_SCALE;
			}
			SetScale(scale);
		}
		
		if ( m_bWildcard )
		{
			m_nWildcardTimer++;
			transform.Rotate(new Vector3(0, 0, ConstantManager.WILDCARD_ROTATION_SPEED * step));
		}
		
		// Every frame, so the monochrome powerup and theme colours reach circles already in play.
		UpdateColor();
	}
	
	//***Public functions***
	/// <summary>
	/// Resets a circle taken back from the pool.
	/// </summary>
	public void Init()
	{
		Marked = false;
		SetArrow(false);
		SetFlipped(false);
		SetHalfHalo(false);
		SetMagnet(false);
		m_bWildcard = false;
		m_bBroken = false;
		m_bRight = true;
		m_bGrowingToMax = false;
		m_bGrowingPaused = false;
		m_bPulsing = false;
		transform.rotation = Quaternion.identity;
		UpdateColor();
	}
	
	public void SetColor( int colorIndex )
	{
		m_nColorIndex = colorIndex;
		UpdateColor();
	}
	
	public bool SameColor( CircleLogic other )
	{
		bool same = m_nColorIndex == other.m_nColorIndex;
		return ReversePsychology ? !same : same;
	}
	
	/// <summary>
	/// The arrow marks circles of the main colour for colour-blind players; it points the other way
	/// when flipped.
	/// </summary>
	public void SetArrow( bool show )
	{
		Arrow.SetActive(show && UserManager.ColorblindMode);
	}
	
	public void SetFlipped( bool flipped )
	{
		Arrow.transform.localScale = new Vector3(flipped ? -1 : 1, 1, 1);
	}
	
	public bool IsBroken()
	{
		return m_bBroken;
	}
	
	public bool IsRight()
	{
		return m_bRight;
	}
	
	/// <summary>
	/// Splits the circle (multiplayer): true keeps the left half, false the right half.
	/// </summary>
	public void SetBroken( bool left )
	{
		m_bBroken = true;
		m_bRight = !left;
		UpdateColor();
	}
	
	/// <summary>
	/// The half halo shows that extra lives are stacked behind this circle.
	/// </summary>
	public void SetHalfHalo( bool on )
	{
		HalfHalo.SetActive(on);
	}
	
	public void SetMagnet( bool on )
	{
		Magnet.SetActive(on);
	}
	
	public void SetWildcard( bool on )
	{
		m_bWildcard = on;
		m_nWildcardTimer = 0;
		if ( on == false )
		{
			transform.rotation = Quaternion.identity;
		}
		UpdateColor();
	}
	
	public void PauseGrowing( bool pause )
	{
		m_bGrowingPaused = pause;
	}
	
	/// <summary>
	/// Grows the colour-change circle from its small start scale to CIRCLE_MAX_SCALE.
	/// </summary>
	public void GrowToMax()
	{
		m_bGrowingToMax = true;
		m_bGrowingPaused = false;
	}
	
	/// <summary>
	/// The absorb pulse (sent as a message): up to CIRCLE_MAX_SCALE and back to CIRCLE_MIN_SCALE.
	/// </summary>
	public void Grow()
	{
		m_bPulsing = true;
		m_bPulseUp = true;
	}
	
	//***Other functions***
	private void SetScale( float scale )
	{
		transform.localScale = new Vector3(scale, scale, transform.localScale.z);
	}
	
	private void UpdateColor()
	{
		Color[] colors = ColorBlind ? ConstantManager.MC_COLORS : ConstantManager.COLORS;
		int index = m_nColorIndex;
		if ( m_bWildcard )
		{
			// One turn through all the colours every CIRCLE_WILDCARD_TIMER frames.
			index = (m_nColorIndex + m_nWildcardTimer * colors.Length / ConstantManager.CIRCLE_WILDCARD_TIMER) % colors.Length;
		}
		
		Color color = colors[index];
		if ( m_bBroken )
		{
			// Half transparent: only one half of the circle is left.
			color = new Color(color.r, color.g, color.b, color.a * 0.5f);
		}
		GetComponent<SpriteRenderer>().color = color;
	}
}
