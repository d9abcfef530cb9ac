/*
 * Loads an XML config, either from a Resources text asset or from a server URL, and keeps its var
 * entries as name/value strings. Other code reads them through the getters or copies them onto
 * static fields with SetStatics. Init starts LoadXml, which parses the document and then calls the
 * caller's callback. ParseXml picks one scenario by weight and applies vars from the default
 * scenario and the chosen one in document order, so later values replace earlier ones. One
 * instance lives across scene loads and is reached through GetInstance.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;

public class Wyvern : MonoBehaviour
{
    public enum BuildType
    {
        ANYTHING,
        ANDROID,
        IOS,
        WP8,
        WEB_PLAYER,
        UNITY_EDITOR
    };

    /// <summary>
    /// Set by the first Awake and null until then, so GetInstance callers depend on that Awake
    /// having run.
    /// </summary>
    static Wyvern instance;

    public string LocalPath = "config";
    public string ServerPath = "null";
    public string ServerRequest = string.Empty;

    /// <summary>
    /// Makes LoadXml use ServerRequest instead of the local resource; ServerPath itself is never
    /// requested here.
    /// </summary>
    public bool UseServerPath = false;

    public string RootElementName = "swipeycircle";

    private Dictionary<string, string> m_arrValues;
    private string m_strVersion = string.Empty;
    private string m_strCurrentScenario = string.Empty;
    private BuildType m_currentBuild;
    private XmlDocument m_xmlDoc;

    private Util.GenericCallback m_cbInit;

    public static Wyvern GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// A later copy removes only this component, leaving the first instance as the one GetInstance
    /// returns.
    /// </summary>
    public void Awake()
    {
        if (instance != null)
        {
            DestroyImmediate(this);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
    }

    public void Init(Util.GenericCallback callback)
    {
        // The dictionary is created before loading starts, so the getters return null rather than
        // failing when nothing loads.
        m_cbInit = callback;

        m_arrValues = new Dictionary<string, string>();            
        // StartCoroutine runs LoadXml up to its first yield at once. The local branch has no
        // yield, so the whole load and the callback finish before this call returns and before
        // SetVersion below.
        StartCoroutine(LoadXml());

        SetVersion();
    }

    public string GetVersion()
    {
        return m_strVersion + " " + m_strCurrentScenario;
    }

    private IEnumerator LoadXml()
    {
        m_xmlDoc = new XmlDocument();
        if (UseServerPath)
        {
            // Every server branch ends by calling m_cbInit once, so a failed request or a missing
            // network still completes Init, just with no values loaded.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                WWW webRequest = new WWW(ServerRequest);

                yield return webRequest;
                if (String.IsNullOrEmpty(webRequest.error))
                {
                    // A body that does not read as the config is logged, and Init still completes.
                    try
                    {
                        m_xmlDoc.LoadXml(webRequest.text);
                        ParseXml();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("XMLERROR: " + e.Message);
                    }
                    m_cbInit();
                }
                else
                {
                    m_cbInit();
                }
            }
            else
            {
                m_cbInit();
            }
        }
        else
        {
            TextAsset t = (TextAsset)Resources.Load(LocalPath, typeof(TextAsset));
            m_xmlDoc.LoadXml(t.text);
            ParseXml();            
            m_cbInit();
        }
    }

    private void ParseXml()
    {
        // The root element's name must match RootElementName or nothing is applied.
        XmlNode root = m_xmlDoc.DocumentElement;

        if (root.Name != RootElementName)
        {
            Debug.LogError("XMLERROR: Wrong format! Expected" + RootElementName + ", received " + root.Name);
            return;
        }

        // The root needs a VER attribute; without it the lookup fails before any values are read.
        m_strVersion = root.Attributes["VER"].Value;

        foreach (XmlNode childNode in root.ChildNodes)
        {
            // A scenario element placed before the scenarios element is compared with a
            // still-empty scenario name, so only the default scenario applies to it.
            if (childNode.Name == "scenarios")
            {
                ChooseScenario(childNode);
            }
            else if (childNode.Name == "scenario")
            {
                if (childNode.Attributes["NAME"].Value == "default" || 
                    childNode.Attributes["NAME"].Value == m_strCurrentScenario)
                {
                    ProcessScenario(childNode);
                }
            }
        }

        SetVersion();
    }

    #region Processors
    /// <summary>
    /// Adds up the weights in order until the running total exceeds a roll of 0–99. With weights 30
    /// and 70, a roll of 45 passes 30 and stops at 100 with index 2, giving the second name; a roll
    /// of 0 gives the first. If the weights sum below 100, a high roll runs past the end and takes
    /// the last name. Needs at least one child.
    /// </summary>
    private void ChooseScenario(XmlNode childNode)
    {
        List<int> weights = new List<int>();
        List<string> names = new List<string>();

        foreach (XmlNode scenario in childNode.ChildNodes)
        {
            weights.Add(int.Parse(scenario.Attributes["WEIGHT"].Value));
            names.Add(scenario.Attributes["NAME"].Value);
        }
    
        int randInt = UnityEngine.Random.Range(0, 100);
        int cumulative = 0;
        int index = 0;

        while (randInt >= cumulative && index < weights.Count)
        {
            cumulative += weights[index];
            index++;
        }

        m_strCurrentScenario = names[index-1];
    }

    private void ProcessScenario(XmlNode scenarioNode)
    {
        foreach (XmlNode childNode in scenarioNode.ChildNodes)
        {
            if (childNode.Name == "var")
            {
                ProcessVariable(childNode);
            }
            else if (childNode.Name == "platform")
            {
                string platformType = childNode.Attributes["NAME"].Value;

                // An unknown platform name leaves m_currentBuild as it was. The setting holds for
                // later var elements, including those in the next scenario.
                try
                {                
                    m_currentBuild = (BuildType)Enum.Parse(typeof(BuildType), platformType);
                }
                catch
                {
                }
            }
        }
    }

    private void ProcessVariable(XmlNode childNode)
    {
        // m_currentBuild starts as ANYTHING, the enum's first value, so vars apply until a
        // platform element names another build such as IOS.
        if (m_currentBuild != BuildType.ANYTHING && m_currentBuild != BuildType.ANDROID)
        {
            return;
        }

        string name = childNode.Attributes["NAME"].Value;
        string value = childNode.Attributes["VALUE"].Value;

        // Remove then Add lets a later scenario's value replace an earlier one instead of throwing
        // on the duplicate key.
        if (m_arrValues.ContainsKey(name))
        {
            m_arrValues.Remove(name);
        }

        m_arrValues.Add(name, value);
    }
    #endregion

    #region Setters
    private void SetVersion()
    {
        // Reports the chosen scenario name, not m_strVersion, as the app version. Before parsing,
        // that name is empty.
        TrackingManager.GetInstance().SetAppVersion(m_strCurrentScenario);
    }
    #endregion

    #region Getters
    public void SetStatics(System.Type constantType)
    {
        // GetFields returns public fields only, and SetValue with a null target writes them as
        // static fields. A field is set only when a var with the same name exists.
        System.Reflection.FieldInfo[] allFields = constantType.GetFields();

        foreach (System.Reflection.FieldInfo currField in allFields)
        {
            if (m_arrValues.ContainsKey(currField.Name))
            {                
                switch (Type.GetTypeCode(currField.FieldType))
                {
                    case TypeCode.Int32:
                        currField.SetValue(null, GetInt(currField.Name));
                        break;
                    case TypeCode.Single:
                        currField.SetValue(null, GetFloat(currField.Name));
                        break;
                    case TypeCode.Boolean:
                        currField.SetValue(null, GetBool(currField.Name));
                        break;
                    default:
                        // Any other field type gets the raw string.
                        currField.SetValue(null, Get(currField.Name));
                        break;
                }
            }
        }
    }

    public Dictionary<string, string>.KeyCollection GetKeys()
    {
        return m_arrValues.Keys;
    }

    public string Get(string name)
    {
        return m_arrValues.ContainsKey(name) ? m_arrValues[name] : null;
    }

    public float? GetFloat(string name)
    {
        if (!m_arrValues.ContainsKey(name))
        {
            return null;
        }

        float result;
        // Uses the invariant culture, so "1.5" reads the same on every device locale. Unparseable
        // text gives null, just like a missing name.
        return float.TryParse(m_arrValues[name], NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : (float?)null;
    }

    public int? GetInt(string name)
    {
        if (!m_arrValues.ContainsKey(name))
        {
            return null;
        }

        int result;
        // Unlike GetFloat, this parses with the current culture's defaults.
        return int.TryParse(m_arrValues[name], out result) ? result : (int?)null;
    }

    public bool? GetBool(string name)
    {
        if (!m_arrValues.ContainsKey(name))
        {
            return null;
        }

        bool result;
        // bool.TryParse accepts True or False in any letter case, with surrounding whitespace.
        // Text such as "1" or "yes" gives null.
        return bool.TryParse(m_arrValues[name], out result) ? result : (bool?)null;
    }
#endregion
}
