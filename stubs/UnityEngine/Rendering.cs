// Stand-in for Unity's rendering types as plain data holders (Sprite, textures, Material, Shader, Mesh, renderers, ParticleSystem, Graphics, GUI); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		[SerializeField] internal int m_Width, m_Height;

		public virtual int width { get { return m_Width; } }
		public virtual int height { get { return m_Height; } }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}

		/// <summary>Nothing reads pixels here.</summary>
		public void SetPixel(int x, int y, Color color) { }
		/// <summary>
		/// Does nothing in this stub; Unity uploads the pixels set since the last Apply to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public sealed class RenderTexture : Texture
	{
	}

	/// <summary>A sprite: a rectangle of a texture in pixels and pixels per unit, which give its world size.</summary>
	public sealed class Sprite : Object
	{
		[SerializeField] private Texture2D m_Texture;
		[SerializeField] private Rect m_Rect;
		[SerializeField] private float m_PixelsPerUnit = 100f;

		/// <summary>
		/// The pivot argument is ignored in this stub. In Unity it sets the sprite's pivot and so
		/// shifts the centre of bounds, which here is always zero.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { m_Texture = texture, m_Rect = rect, m_PixelsPerUnit = pixelsPerUnit };
		}

		public Texture2D texture { get { return m_Texture; } }
		public Rect textureRect { get { return m_Rect; } }

		/// <summary>World size at scale 1 is rect size / pixels per unit (the code reads only the size).</summary>
		public Bounds bounds
		{
			get { return new Bounds(Vector3.zero, new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f)); }
		}
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

		/// <summary>
		/// Always gives a new shader in this stub, whatever the name; Unity's Shader.Find returns
		/// null when no shader has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }

		/// <summary>One id per property name for the run.</summary>
		public static int PropertyToID(string name)
		{
			int id;
			if (!s_Ids.TryGetValue(name, out id))
				s_Ids[name] = id = s_Ids.Count + 1;
			return id;
		}

		public bool isSupported { get { return true; } }
	}

	/// <summary>Keeps the values set on it (floats, vectors, colours, keywords, main texture).</summary>
	public class Material : Object
	{
		[SerializeField] private Texture m_MainTexture;
		[NonSerialized] private Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		[NonSerialized] private Dictionary<int, Vector4> m_Vectors = new Dictionary<int, Vector4>();
		[NonSerialized] private Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
		[NonSerialized] private HashSet<string> m_Keywords = new HashSet<string>();

		public Material(Shader shader) { }

		public Material(Material source)
		{
			name = source.name;
			m_MainTexture = source.m_MainTexture;
			m_Floats = new Dictionary<int, float>(source.m_Floats ?? m_Floats);
			m_Vectors = new Dictionary<int, Vector4>(source.m_Vectors ?? m_Vectors);
			m_Colors = new Dictionary<int, Color>(source.m_Colors ?? m_Colors);
			m_Keywords = new HashSet<string>(source.m_Keywords ?? m_Keywords);
		}

		public Texture mainTexture { get { return m_MainTexture; } set { m_MainTexture = value; } }

		public void SetFloat(int nameID, float value) { m_Floats[nameID] = value; }
		public void SetVector(int nameID, Vector4 value) { m_Vectors[nameID] = value; }
		public void SetColor(int nameID, Color value) { m_Colors[nameID] = value; }
		public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
		public bool SetPass(int pass) { return true; }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; }
		public int[] triangles { get; set; }
		public Vector2[] uv { get; set; }
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] private Mesh m_Mesh;

		public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
	}

	public class Renderer : Component
	{
		[SerializeField] private Material m_SharedMaterial;
		[SerializeField] private bool m_Enabled = true;
		[SerializeField] private int m_SortingOrder;
		[NonSerialized] private Material m_Instance;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

		public Material sharedMaterial
		{
			get { return m_SharedMaterial; }
			set { m_SharedMaterial = value; m_Instance = null; }
		}

		/// <summary>The renderer's own copy of its material, made on first use, as Unity does.</summary>
		public Material material
		{
			get
			{
				if (m_SharedMaterial != null && (m_Instance == null || m_Instance != m_SharedMaterial))
					m_SharedMaterial = m_Instance = new Material(m_SharedMaterial) { name = m_SharedMaterial.name + " (Instance)" };
				return m_SharedMaterial;
			}
			set { sharedMaterial = value; }
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Color m_Color = Color.white;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public sealed class LineRenderer : Renderer
	{
		[NonSerialized] private Vector3[] m_Positions = new Vector3[0];

		public void SetVertexCount(int count) { Array.Resize(ref m_Positions, Math.Max(0, count)); }
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
	}

	public sealed class TrailRenderer : Renderer
	{
		[SerializeField] private float m_Time = 5f;
		[SerializeField] private float m_StartWidth = 1f;

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float startWidth { get { return m_StartWidth; } set { m_StartWidth = value; } }
	}

	public sealed class ParticleSystem : Component
	{
		[SerializeField] private float m_StartSize = 1f;

		public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }
	}

	public static class Graphics
	{
		/// <summary>
		/// Does nothing in this stub; Unity copies source into dest through the material.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void SetRenderTarget(RenderTexture rt) { }
		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
	}

	/// <summary>Immediate-mode GUI: nothing is shown, so no button is ever pressed.</summary>
	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public static void DrawTexture(Rect position, Texture image) { }
		/// <summary>
		/// func is never called in this stub; Unity calls it to draw the window's contents.
		/// </summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
		public static bool Button(Rect position, string text) { return false; }
		public static string TextArea(Rect position, string text) { return text; }
	}
}
