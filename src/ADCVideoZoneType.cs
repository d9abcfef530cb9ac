/*
 * Video zone kinds used by ADCVideoZoneType: None, Interstitial, or V4VC.
 */
using UnityEngine;

public enum ADCVideoZoneType { None, Interstitial, V4VC }
