// Stands in for Unity's UnityEngine.AndroidJavaObject, here only the Java ad plugin
// "com.example.googleplayplugin.playads": no ads, an interstitial always counts as loaded and each show prints a line.
// Any other class or method prints the call and returns the default value.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		const string PLAYADS = "com.example.googleplayplugin.playads";
		string m_className;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_className = className;
		}

		public void Call(string method, params object[] args)
		{
			if (m_className == PLAYADS && method == "displayInterstitial") Host.Print("interstitial shown");
			else Host.Print("AndroidJavaObject " + m_className + "." + method + "(" + string.Join(", ", args) + ")");
		}

		public T Call<T>(string method, params object[] args)
		{
			if (m_className == PLAYADS && method == "isInterstitialLoaded") return (T)(object)true;
			Host.Print("AndroidJavaObject " + m_className + "." + method + "(" + string.Join(", ", args) + ")");
			return default(T);
		}
	}
}
