// Stand-in for UnityEngine.Canvas, CanvasGroup and CanvasRenderer as data (nothing is drawn).
namespace UnityEngine
{
	/// <summary>
	/// Empty here, unlike Unity's Canvas with renderMode, sortingOrder and scaleFactor.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
	}

	public sealed class CanvasGroup : Component
	{
		[SerializeField] private float m_Alpha = 1f;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
	}

	public sealed class CanvasRenderer : Component
	{
		[System.NonSerialized] private Color m_Color = Color.white;

		public void SetColor(Color color) { m_Color = color; }
		public Color GetColor() { return m_Color; }
		public void SetAlpha(float alpha) { m_Color.a = alpha; }
	}
}
