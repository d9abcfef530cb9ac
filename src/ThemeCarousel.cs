/*
 * Fills the theme carousel from ThemeManager, in its order, and selects the theme saved under
 * "THEME".
 */
using UnityEngine;

public class ThemeCarousel : BaseCarousel {

	/*******************************************************/
	/* INIT
	 */
	/*******************************************************/

	public void Awake() {
		m_strLabel		= "TXT_MENU_CHANGETHEME".L();
		base.Awake();
	}

	public void Start() {
		Theme[] arrThemes		= ThemeManager.GetInstance().GetThemes();
		string strTheme 		= PlayerPrefs.GetString("THEME");
		int nIndex				= 0;
		
		foreach(Theme theme in arrThemes) {
			// A theme counts as bought only when its "THEME_" + Id preference is 1.
			theme.Bought 					= PlayerPrefs.GetInt("THEME_" + theme.Id, 0) == 1;
			AddItem(theme.Name, theme);
			
			if(theme.Id == strTheme) {
				// If no theme matches the saved id, m_nIndex keeps its previous value.
				m_nIndex 					= nIndex;
			}
			
			nIndex ++;
		}

		// Recolors the purchase overlay with the first palette color.
		OverlayManager.GetInstance().GetOverlay("PurchaseOverlay").GetComponent<PurchaseOverlay>().ChangeColor(ConstantManager.COLORS[0]);
	}
}
