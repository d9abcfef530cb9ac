// Plain stand-in for the Unity engine API: the UnityEngine.Audio namespace (imported by a script, nothing used).
namespace UnityEngine.Audio
{
	public class AudioMixer { }
}
