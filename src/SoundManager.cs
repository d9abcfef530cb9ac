/*
 * Plays sound effects from the Clips array indexed by SoundType and keeps a mute setting in
 * PlayerPrefs under "MUTED". PlaySound reuses the first idle AudioSource or adds a new one, so
 * overlapping sounds each get a source and the pool only grows.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour 
{
	private static SoundManager instance;
	
	public AudioClip[] Clips;
	
	public enum SoundType
	{
	    BUTTON,
        COLLISION,
        FAILED,
        FLIP,
        SPEED,
        MORE,
        RANDOM,
        REWIND,
        WILDCARD,
        SLOW,
        LIFE,
		LEVELUP,
		LOSE_LIFE,
		MAGNET,
		ACHIEVEMENT
	}
	
	private List<AudioSource> m_arrAudioSources;
	private bool m_bMuted;
			
	public static SoundManager GetInstance()
	{
		return instance;
	}
	
	//**MonoBehaivor Overrides
	private void Start()
	{
		// The instance is claimed in Start, so calls before then see null.
		if ( instance == null ) 
		{
    		instance = this;
		}	
		else			
		{
    		Destroy(gameObject);		//delete the newly loaded one
	    	return;
		}
		
		DontDestroyOnLoad(this);		//transitions the GameObject to new levels
		
		m_arrAudioSources = new List<AudioSource>();
		AudioSource newSource = gameObject.AddComponent<AudioSource>();
		newSource.volume = 1.0f;
		m_arrAudioSources.Add( newSource );
		m_bMuted = PlayerPrefs.GetInt("MUTED", 0 ) == 1;
	}
	
	//**F(X)s
	public bool IsMuted()
	{
		return m_bMuted;
	}
	
	public void SetMute( bool muted )
	{
		m_bMuted = muted;
		PlayerPrefs.SetInt( "MUTED", m_bMuted ? 1 : 0 );
	}
	
	public void PlaySound( SoundType type )
	{
		if( m_bMuted == true )
		{
			return;
		}
		
		AudioSource source = null;
		
		foreach( AudioSource it in m_arrAudioSources )
		{
			if( it.isPlaying == false )
			{
				source = it;
				break;
			}
		}
		
		if( source == null )
		{
			source = gameObject.AddComponent<AudioSource>();
			source.volume = 1.0f;
			m_arrAudioSources.Add( source );
		}
		
		// Clips is indexed by enum position, so FLIP reads entry 3; a null entry plays nothing.
		if( Clips[(int)type] != null )
		{
	      	source.clip = Clips[(int)type];
			source.Play();
		}
	}
}
