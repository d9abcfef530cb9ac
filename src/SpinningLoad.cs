/*
 * Drives a loading screen: it spins a sprite every frame and steps through a list of localized
 * captions on a timer. Init fills the caption list and colors the title, text and spinner.
 * TriggeredUpdate advances the captions and reports when the last one has been shown for a full
 * delay. SetEnabled(false) destroys the spinner and background, after which Update stops rotating.
 */
using UnityEngine;

public class SpinningLoad : MonoBehaviour {
	public GUIText Text;
	public GUIText Title;
	public GameObject Spinner;
	public GameObject Background;

	private float m_fCounter;
	private int m_nTextIndex;
	private string[] m_arrTexts;

	/*******************************************************/
	/* INIT
	 */
	/*******************************************************/

	private void Awake() {
		Camera.main.backgroundColor = Color.white;
	}

	public void SetEnabled(bool enabled) {
		Text.enabled				= enabled;
		
		if(!enabled) {
			Destroy(Spinner);
			Spinner 					= null;
			Destroy(Background);
			Background 					= null;
		}
	}

	public void Init(string mask, int total, string title) {
		SpriteRenderer renderer		= Spinner.GetComponent<SpriteRenderer>();
		int i;
		// Uses the first palette color once the theme manager is ready, otherwise a random one of
		// indices 0 to 3.
		Color color			 		= ThemeManager.GetInstance().IsInitiated() ? ConstantManager.COLORS[0] : ConstantManager.COLORS[Random.Range(0, 4)];
		Title.color 				= color;
		Text.color 					= color;
		renderer.color 				= color;
		Title.text 					= title;

		if(total == 0) {
			// A zero total still yields one empty caption, so indexing m_arrTexts[0] below never
			// fails.
			m_arrTexts 					= new string[]{ string.Empty };
		}
		else {
			m_arrTexts					= new string[total];

			for(i = 0; i < total; i ++) {
				// Keys are the mask plus a 1-based number, e.g. mask "X" with total 3 localizes
				// "X1", "X2", "X3"; an empty mask gives blank captions.
				m_arrTexts[i] 				= mask == string.Empty ? string.Empty : (mask + (i + 1)).L();
			}
		}

		Text.text 					= m_arrTexts[0];
		// Font scales with width against a 480-pixel base, e.g. 960 wide gives size 50.
		Text.fontSize 				= (int)((Screen.width) / 480.0f * 25);
	}

	public void Init(string mask, int total) {
		Init(mask, total, null);
	}
	
	public void Update() {
		if(Spinner != null) {
			// Turns about 5 degrees clockwise per 60th of a second, independent of frame rate.
			Spinner.transform.Rotate(new Vector3(0, 0, -5 * Time.smoothDeltaTime * 60));
		}
	}

	public bool TriggeredUpdate() {
		// Returns false until Init has built the caption list.
		if(m_arrTexts == null) {
			return false;
		}

		// The counter is measured in 60ths of a second and compared with
		// ConstantManager.INTRO_TEXT_DELAY.
		m_fCounter 						+= Time.smoothDeltaTime * 60;

		if(m_fCounter > ConstantManager.INTRO_TEXT_DELAY && m_nTextIndex < m_arrTexts.Length - 1) {
			m_fCounter 						= 0;
			m_nTextIndex 					+= 1;
			Text.text 						= m_arrTexts[m_nTextIndex];
		}
		else if(m_fCounter > ConstantManager.INTRO_TEXT_DELAY && m_nTextIndex >= m_arrTexts.Length - 1) {
			// Only reached after the last caption has stayed up for one more full delay.
			return true;
		}

		return false;
	}

}
