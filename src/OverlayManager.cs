using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Responsible for managing a group of Overlays that belong toghether
/// it will check the scripts for which it is responsible for 
/// iterate through all referenced overlays, instantiate them and animate them according
/// to desired state.
/// </summary>

public class OverlayManager : MonoBehaviour {
	
	public BaseOverlay[] m_arrOverlays;

	static OverlayManager instance;
	Dictionary<string, BaseOverlay> m_arrOverlayInstances;

	public static OverlayManager GetInstance() {
		return instance;
	}

	void Start() {
		// A second manager destroys only its own component and returns before touching the
		// instance or creating copies.
		if(instance != null){
			DestroyImmediate(this);
			return;
		}
		instance = this;
		m_arrOverlayInstances = new Dictionary<string, BaseOverlay>();

		foreach(BaseOverlay overlay in m_arrOverlays)
		{
			GameObject overlayInstance = Instantiate(overlay.gameObject) as GameObject;
			// Clones take the prefab name without Unity's "(Clone)" suffix, so lookups use prefab
			// names. Two prefabs with the same name make Add throw.
			overlayInstance.name = overlay.gameObject.name;
			overlayInstance.transform.parent = this.gameObject.transform;
			m_arrOverlayInstances.Add(overlayInstance.name, overlayInstance.GetComponent<BaseOverlay>());
		}

		DontDestroyOnLoad(this);
		// Every overlay starts hidden.
		SetVisible(false);
	}
	
	public void SetVisible(bool visible, string name) {
		if(!m_arrOverlayInstances.ContainsKey(name)) { return; }
		// Animation runs only on a change of state, so repeated calls do not restart it.
		if( m_arrOverlayInstances[ name ].IsVisible() != visible ) {
			if( visible ) {
				m_arrOverlayInstances[ name ].AnimateIn();
			} else {
				m_arrOverlayInstances[ name ].AnimateOut();
			}
		}
	}

	public void SetVisible(bool visible) {
		foreach(string name in m_arrOverlayInstances.Keys) {
			SetVisible(visible, name);
		}
	}

	public GameObject GetOverlay(string name) {
		// Unlike SetVisible, an unknown name here throws KeyNotFoundException.
		return m_arrOverlayInstances[name].gameObject;
	}

	public bool IsVisible(string name) {
		return m_arrOverlayInstances[name].IsVisible();
	}

	public void ScreenResized() {
		foreach(BaseOverlay it in m_arrOverlayInstances.Values) {
			it.ScreenResized();
		}
	}
}
