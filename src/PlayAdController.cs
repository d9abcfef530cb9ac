using System;
using UnityEngine;

[Serializable]
public class PlayAdController : MonoBehaviour {
	[NonSerialized]
	static PlayAdController s_Controller;
	[NonSerialized]
	static AndroidJavaObject jo;
	[NonSerialized]
	static int iTime;

	/// <summary>
	/// Returns null until the first Awake has run.
	/// </summary>
	public static PlayAdController GetInstance() {
		return s_Controller;
	}

    public virtual void Awake()
    {
		//If controller exist already exit quit do nothing.
		if(s_Controller != null) return;
		
		//First time controller launched remember it.
        s_Controller = this;
        jo = new AndroidJavaObject("com.example.googleplayplugin.playads");
		// Keeps this object alive across scene loads so the shared instance and its Java bridge
		// stay valid.
		DontDestroyOnLoad(transform.gameObject);
    }
	
    public virtual void ShowInterstitial() {
        print("ShowInterstitial in js");
        // Skips the call while the interstitial is still loading, so a request made too early
        // shows nothing and is not retried.
        if (jo.Call<System.Boolean>("isInterstitialLoaded")) {
            jo.Call("displayInterstitial");
		}
    }
}
