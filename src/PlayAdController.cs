/*
 * Keeps one persistent controller that creates an Android Java plugin object on its first Awake
 * and shows an interstitial through that plugin when it reports one is loaded; later instances
 * leave the shared static state untouched.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayAdController : MonoBehaviour {
	[NonSerialized]
	static PlayAdController s_Controller;
	[NonSerialized]
	static AndroidJavaObject s_plugin;
	[NonSerialized]
	static int s_nTime;

	public static PlayAdController GetInstance() {
		return s_Controller;
	}

    public virtual void Awake()
    {
		//If controller exist already exit quit do nothing.
		if(s_Controller != null) return;
		
		//First time controller launched remember it.
        s_Controller = this;
        s_plugin = new AndroidJavaObject("com.example.googleplayplugin.playads");
		// Keeping the first object across scene loads keeps the static controller reference
		// pointing at a live object.
		DontDestroyOnLoad(transform.gameObject);
    }
	
    public virtual void ShowInterstitial() {
        print("ShowInterstitial in js");
        // Display is skipped when no interstitial has loaded yet.
        if (s_plugin.Call<System.Boolean>("isInterstitialLoaded")) {
            s_plugin.Call("displayInterstitial");
		}
    }
}
