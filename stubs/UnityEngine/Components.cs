// Plain stand-in for the Unity engine API: built-in components (Camera, renderers, TextMesh, GUIText, GUITexture,
// 2D colliders, AudioSource) and Physics2D.
using System;

namespace UnityEngine
{
	// Orthographic, half-height 5 world units, at the origin, on a 480x800 screen.
	public sealed class Camera : Behaviour
	{
		public Color backgroundColor = Color.black;
		public float orthographicSize = 5f;
		public static Camera main { get { return Host.MainCamera; } }
		public static Camera current { get { return Host.MainCamera; } }
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			// The camera's position and orthographicSize are ignored here: the screen centre
			// always maps to the world origin at Host.PixelsPerUnit, unlike Unity.
			return new Vector3((p.x - Screen.width / 2f) / Host.PixelsPerUnit, (p.y - Screen.height / 2f) / Host.PixelsPerUnit, p.z);
		}
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, transform.position.z)), Vector3.forward); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				return new Bounds(transform.position, Vector3.Scale(new Vector3(sprite.rect.width / 100f, sprite.rect.height / 100f, 0), transform.lossyScale));
			}
		}
	}

	// Its bounds approximate the TextMesh on the same object: text length * fontSize (10 when 0) * 0.01 * scale.
	public class MeshRenderer : Renderer
	{
		public override Bounds bounds
		{
			get
			{
				TextMesh t = GetComponent<TextMesh>();
				if (t == null) return base.bounds;
				float size = (t.fontSize == 0 ? 10 : t.fontSize) * 0.01f;
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3((t.text ?? "").Length * size * s.x, size * s.y, 0));
			}
		}
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
	}

	// Positions are in viewport units (0..1).
	public sealed class GUIText : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
	}

	public sealed class GUITexture : Behaviour
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture;
	}

	public class Collider2D : Behaviour
	{
		internal virtual bool Contains(Vector2 p) { return false; }
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override bool Contains(Vector2 p)
		{
			float r = radius * Math.Abs(transform.lossyScale.x);
			return ((Vector2)transform.position - p).sqrMagnitude <= r * r;
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override bool Contains(Vector2 p)
		{
			Vector3 c = transform.position, s = transform.lossyScale;
			return Math.Abs(p.x - c.x) <= size.x * Math.Abs(s.x) / 2f && Math.Abs(p.y - c.y) <= size.y * Math.Abs(s.y) / 2f;
		}
	}

	public class Physics2D
	{
		/// <summary>
		/// The direction is ignored: only the collider at the origin point is returned, unlike
		/// Unity, which casts along the direction.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return new RaycastHit2D(Host.ColliderAt(origin)); }
		public static RaycastHit2D GetRayIntersection(Ray ray, float distance) { return new RaycastHit2D(Host.ColliderAt(ray.origin)); }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Nothing sounds and isPlaying stays true, unlike Unity, where it turns false when the
		/// clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
	}
}
