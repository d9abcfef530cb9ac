/*
 * Loads taunt texts from the "taunts" XML resource, groups them by their type attribute and hands
 * them out in rotation. Start builds the groups and restores each group's index from PlayerPrefs
 * under "TAUNT" plus the type, starting new ones at random; GetTaunt advances, wraps and saves the
 * index.
 */
using System.Xml;
using UnityEngine;
using System.Collections.Generic;

public class TauntManager : MonoBehaviour 
{
	private static TauntManager instance;

	public struct Taunt
	{
		public string Text;
		public int Size;
		public bool Apple;
	}

	private Dictionary<string, List<Taunt>> m_arrTaunts;
	private Dictionary<string, int> m_arrIndices;
	
	public static TauntManager GetInstance()
	{
		return instance;
	}
	
	//**MonoBehavior Overrides
	private void Start()
	{
		if ( instance == null ) 
		{
    		instance = this;
		}
		else
		{
			// A duplicate returns without destroying itself and leaves its dictionaries null.
			return;
		}
		
		m_arrTaunts = new Dictionary<string, List<Taunt>> ();
		m_arrIndices = new Dictionary<string, int> ();

		LoadXml ();
		// Keys are copied first because assigning dictionary entries while enumerating its Keys
		// throws.
		List<string> keys = new List<string> ();
		foreach (string key in m_arrIndices.Keys) 
	    {
	    	keys.Add (key);
	    }
		
		foreach (string key in keys) 
		{
			m_arrIndices [key] = PlayerPrefs.GetInt("TAUNT" + key, UnityEngine.Random.Range (0, m_arrTaunts [key].Count));
		}

		DontDestroyOnLoad(this);		//Used to store the taunt counter indices 
	}
	
	private void LoadXml()
	{
		TextAsset tauntsFile = (TextAsset)Resources.Load ("taunts", typeof(TextAsset));
		XmlDocument doc = new XmlDocument ();
		doc.LoadXml (tauntsFile.text);
		
		// Only element children of the root become taunts.
		foreach ( XmlNode section in doc.ChildNodes[0].ChildNodes )
		{
			if( section.NodeType != XmlNodeType.Element )
			{
				continue;
			}
			
			Taunt taunt = new Taunt();
			taunt.Text = section.InnerXml;
			// Layout whitespace is removed and "|" becomes a line break; size defaults to 30,
			// apple to true and type to "default".
			taunt.Text = taunt.Text.Replace("\n", string.Empty ).Replace("\r", string.Empty).Replace("\t", string.Empty).Replace("|", "\n");
			taunt.Size = section.Attributes["size"] != null ? int.Parse(section.Attributes["size"].Value) : 30;
			taunt.Apple = section.Attributes["apple"] != null ? bool.Parse(section.Attributes["apple"].Value) : true;

			string type = section.Attributes["type"] != null ? section.Attributes["type"].Value : "default";
			if( !m_arrTaunts.ContainsKey( type ) )
			{
				m_arrTaunts.Add( type, new List<Taunt>() );
				m_arrIndices.Add( type, 0 );
			}

			m_arrTaunts[type].Add ( taunt );
		}
	}
	
	public Taunt GetTaunt( string label )
	{
		return GetTaunt ( label, 1 );
	}
	
	public Taunt GetTaunt( string label, int inc )
	{
		// An unknown label returns an empty Taunt with null text and size 0.
		if( m_arrTaunts.ContainsKey( label ) == false )
		{
			return new Taunt();
		}
			
		// With 3 taunts, index 2 plus 1 wraps to 0 and 0 minus 1 wraps to 2; any overshoot past
		// the end resets to 0.
		m_arrIndices[label] += inc;
		if (m_arrIndices[label] >= m_arrTaunts[label].Count) 
		{
			m_arrIndices[label] = 0;
		}
		if (m_arrIndices[label] < 0) 
		{
			m_arrIndices[label] = m_arrTaunts[label].Count - 1;
		}

		PlayerPrefs.SetInt( "TAUNT" + label, m_arrIndices[label]);

		return m_arrTaunts[label][m_arrIndices[label]];
	}
	
	public Taunt GetTaunt( int inc )
	{
		return GetTaunt ("default", inc);
	}

	public Taunt GetTaunt()
	{
		return GetTaunt ("default", 1);
	}

	public string GetCountString()
	{
		// Shows a 1-based position, such as "1 / 3"; it requires a "default" group to exist.
		return string.Empty + (m_arrIndices["default"] + 1) + " / " + m_arrTaunts ["default"].Count;
	}


}
