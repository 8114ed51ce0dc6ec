// Stand-in for UnityEngine.UI graphics: Graphic, Text, Image (state holders; nothing is drawn).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer)), RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private bool m_RaycastTarget = true;
		[NonSerialized] private UnityAction m_OnDirtyLayoutCallback;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }

		/// <summary>The nearest enabled Canvas on this object or a parent.</summary>
		public Canvas canvas
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null && c.enabled && c.gameObject.activeInHierarchy)
						return c;
				}
				return null;
			}
		}

		/// <summary>Unity tweens the CanvasRenderer colour; nothing is drawn here, so the target colour is applied at once.</summary>
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			CanvasRenderer cr = canvasRenderer;
			if (cr == null)
				return;
			if (!useAlpha)
				targetColor.a = cr.GetColor().a;
			cr.SetColor(targetColor);
		}

		public virtual void SetLayoutDirty()
		{
			// Only the registered callbacks run in this stub; Unity also marks the RectTransform
			// for a layout rebuild.
			if (!IsActive())
				return;
			if (m_OnDirtyLayoutCallback != null)
				m_OnDirtyLayoutCallback();
		}

		public void RegisterDirtyLayoutCallback(UnityAction action) { m_OnDirtyLayoutCallback += action; }
		public void UnregisterDirtyLayoutCallback(UnityAction action) { m_OnDirtyLayoutCallback -= action; }
	}

	public class Text : Graphic
	{
		[SerializeField] private string m_Text = String.Empty;
		[SerializeField] private int m_FontSize = 14;
		[SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
		[SerializeField] private bool m_BestFit;
		[SerializeField] private bool m_RichText = true;
		[NonSerialized] private TextGenerator m_LayoutGenerator;

		/// <summary>Setting a different text or size marks the layout dirty, which runs the dirty-layout callbacks.</summary>
		public virtual string text
		{
			get { return m_Text; }
			set
			{
				if (String.IsNullOrEmpty(value))
				{
					if (String.IsNullOrEmpty(m_Text))
						return;
					m_Text = "";
					SetLayoutDirty();
				}
				else if (m_Text != value)
				{
					m_Text = value;
					SetLayoutDirty();
				}
			}
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set
			{
				if (m_FontSize == value)
					return;
				m_FontSize = value;
				SetLayoutDirty();
			}
		}

		public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
		public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }
		public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }

		public TextGenerator cachedTextGeneratorForLayout { get { return m_LayoutGenerator ?? (m_LayoutGenerator = new TextGenerator()); } }

		/// <summary>
		/// The extents argument is ignored in this stub. Unity's settings also carry the extents,
		/// font, alignment and other values, which this stub's width model does not read.
		/// </summary>
		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			return new TextGenerationSettings
			{
				fontSize = m_FontSize,
				richText = m_RichText,
			};
		}
	}

	public class Image : Graphic
	{
		[SerializeField] private Sprite m_Sprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
	}
}
