// Stand-in for Unity's renderers and display components (UnityEngine): they hold their values, nothing is drawn.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
	using UnityEngine.Rendering;

	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		Material[] own;
		int ownerId;

		public bool enabled { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

		public Material[] sharedMaterials
		{
			get { return shared; }
			set { shared = value; own = null; }
		}

		// Like Unity, the first use of material/materials gives this renderer its own copies.
		public Material[] materials
		{
			get
			{
				if (own == null || ownerId != GetInstanceID())
				{
					own = new Material[shared.Length];
					for (int i = 0; i < shared.Length; i++)
					{
						own[i] = shared[i] != null ? new Material(shared[i]) : null;
					}
					shared = own;
					ownerId = GetInstanceID();
				}
				return own;
			}
			set { sharedMaterials = value; }
		}

		public Material material
		{
			get
			{
				if (shared.Length == 0)
				{
					shared = new[] { new Material() };
				}
				return materials[0];
			}
			set
			{
				if (shared.Length == 0)
				{
					shared = new Material[1];
				}
				materials[0] = value;
			}
		}

		/// <summary>
		/// The box comes only from the transform and the fixed zero and one arguments; Unity's
		/// bounds enclose the mesh or sprite the renderer actually draws.
		/// </summary>
		public Bounds bounds { get { return Collider.WorldBox(transform, Vector3.zero, Vector3.one); } }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
	}

	public class LODGroup : Component { }

	public class ParticleSystem : Component
	{
		float started = -1f;

		public float startDelay { get; set; }
		public float duration { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;

		// Not looping: it emits for duration after startDelay and the last particles live
		// startLifetime, timed from the first call.
		public bool IsAlive()
		{
			if (started < 0f)
			{
				started = Time.time;
			}
			return Time.time - started < startDelay + duration + startLifetime;
		}
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}

	public class GUIText : Behaviour
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class GUITexture : Behaviour
	{
		public Texture texture { get; set; }
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; }
	}
}
