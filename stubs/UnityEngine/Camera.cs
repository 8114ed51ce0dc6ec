// Stand-in for UnityEngine.Camera: Camera.main and the screen/world conversions of an orthographic camera (nothing is rendered).
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		[SerializeField] private bool m_Orthographic;
		[SerializeField] private float m_OrthographicSize = 5f;

		/// <summary>The first enabled camera of an active object tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.gameObject.CompareTag("MainCamera"))
						return c;
				return null;
			}
		}

		/// <summary>Data only: the conversions below are those of an orthographic camera.</summary>
		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

		/// <summary>Screen width / height.</summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>Screen pixels (z: distance in front of the camera) to world, through the camera's position and rotation.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float vx = position.x / Screen.width, vy = position.y / Screen.height;
			float halfH = m_OrthographicSize, halfW = halfH * aspect;
			var local = new Vector3((vx * 2f - 1f) * halfW, (vy * 2f - 1f) * halfH, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfH = m_OrthographicSize, halfW = halfH * aspect;
			return new Vector3((local.x / halfW + 1f) * 0.5f, (local.y / halfH + 1f) * 0.5f, local.z);
		}
	}
}
