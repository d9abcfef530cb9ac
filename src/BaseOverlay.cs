/*
 * Slides a set of screen rectangles up or down to show or hide an overlay, and subclasses pass
 * their rectangles and resting offsets to UpdateAnimation every frame. AnimateIn and AnimateOut
 * only set the direction flags and reset the shared timer. UpdateAnimation eases each rect's y
 * between its offset and offset plus m_fAnimationTarget, snaps the rects into place when the time
 * runs out, and then fires any pending hide callback.
 */
using UnityEngine;

public class BaseOverlay : MonoBehaviour
{
	protected bool m_bVisible;
	
	protected bool m_bAnimatingIn;
	protected bool m_bAnimatingOut;
	private float m_fAnimationDuration = 0.6f;
	private float m_fElapsedTime;
	/// <summary>
	/// Vertical distance from the resting offset to the hidden position: showing starts from here
	/// and hiding ends here.
	/// </summary>
	protected float m_fAnimationTarget;
	
	/// <summary>
	/// Set by AnimateOut and cleared after it runs once, either when the hide finishes or when
	/// AnimateIn interrupts it.
	/// </summary>
	protected PopupManager.PopupCallback m_cbAnimateOut;
	
	protected string m_strClassName = string.Empty;
	
	public virtual void ScreenResized()
	{
		
	}
	
	public bool IsVisible()
	{
		return m_bVisible;
	}
	
	public virtual void Start()
	{
		enabled = true;
		m_strClassName = string.Empty + GetType().Name;
	}
	
	public virtual void UpdateAnimation(Persistent<Rect>[] rects, float[] initialOffsets)
	{
		if (m_bAnimatingIn || m_bAnimatingOut)
		{
			m_fElapsedTime += Time.deltaTime;
		
			for (int i = 0; i < rects.Length; i++)
			{
				// Showing eases from offset+target back to offset over 0.6 s, and hiding eases
				// from offset to offset+target in half that time (0.3 s). For example, with offset
				// 100 and target 500, showing starts at y=600 and settles at 100.
				float position = m_bAnimatingIn ? Util.BackEaseOut(m_fElapsedTime, initialOffsets[i] + m_fAnimationTarget, -m_fAnimationTarget, m_fAnimationDuration) : Util.BackEaseIn(m_fElapsedTime, initialOffsets[i], m_fAnimationTarget, m_fAnimationDuration * 0.5f);
				rects[i].Value = new Rect(rects[i].Value.x, position, rects[i].Value.width, rects[i].Value.height);
			}
		}
		
		if (m_bAnimatingIn && m_fElapsedTime > m_fAnimationDuration)
		{
			for (int i = 0; i < rects.Length; i++)
			{
				// Snaps to the exact resting offsets, because the last eased frame can stop short
				// or overshoot.
				rects[i].Value = new Rect(rects[i].Value.x, initialOffsets[i], rects[i].Value.width, rects[i].Value.height);
			}
			
			m_bAnimatingIn = false;
			m_bVisible = true;
		}
		
		if (m_bAnimatingOut && m_fElapsedTime > m_fAnimationDuration * 0.5f)
		{
			for (int i = 0; i < rects.Length; i++)
			{
				rects[i].Value = new Rect(rects[i].Value.x, initialOffsets[i] + m_fAnimationTarget, rects[i].Value.width, rects[i].Value.height);
			}
		
			m_bAnimatingOut = false;
			
			if (m_cbAnimateOut != null)
			{
				m_cbAnimateOut();
				m_cbAnimateOut = null;
			}
		}
	}
	
	public virtual void AnimateIn()
	{
		if (m_bAnimatingIn)
		{
			return;
		}
		
		m_bVisible = true;
		m_bAnimatingOut = false;
		m_bAnimatingIn = true;
		
		m_fElapsedTime = 0.0f;
		
		// If a show interrupts a hide, the pending hide callback runs here so it is not lost.
		if (m_cbAnimateOut != null)
		{
			m_cbAnimateOut();
			m_cbAnimateOut = null;
		}
	}
	
	public virtual void AnimateOut()
	{
		AnimateOut(null);
	}
	
	public virtual void AnimateOut(PopupManager.PopupCallback callback)
	{
		if (m_bAnimatingOut)
		{
			return;
		}
		
		m_bVisible = false;
		m_cbAnimateOut = callback;
		
		m_bAnimatingOut = true;
		m_bAnimatingIn = false;
		
		m_fElapsedTime = 0.0f;
	}
}
