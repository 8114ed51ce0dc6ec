// Stand-in for UnityEngine.UI layout components (HorizontalLayoutGroup, GridLayoutGroup, AspectRatioFitter) as data; no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Children are not arranged in this stub, unlike Unity's layout group.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class HorizontalLayoutGroup : UIBehaviour
	{
	}

	[RequireComponent(typeof(RectTransform))]
	public class GridLayoutGroup : UIBehaviour
	{
		[SerializeField] private Vector2 m_Spacing = Vector2.zero;
		[SerializeField] private int m_ConstraintCount = 2;

		public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
		public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }
	}

	[RequireComponent(typeof(RectTransform))]
	public class AspectRatioFitter : UIBehaviour
	{
		[SerializeField] private float m_AspectRatio = 1;

		public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }
	}
}
