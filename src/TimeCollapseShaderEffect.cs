using UnityEngine;

/// <summary>
/// Full screen ring of the Time Collapse wave: its radius grows from 0 to the max radius with the
/// effect time. It only hides its renderer when deactivated, so the pooled wave stays active.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class TimeCollapseShaderEffect : FullScreenShaderEffect, ITimeCollapseShaderEffect
{
	private Material mat;
	private int propRadius;
	/// <summary>
	/// May be set by the wave before this component's Awake, so it is only stored here.
	/// </summary>
	private float maxRadius;

	protected override void Init()
	{
		mat = GetComponent<MeshRenderer>().material;
	}

	protected override void CachePropertiesIds()
	{
		propRadius = Shader.PropertyToID("_Radius");
	}

	protected override void SetUpConstProperties()
	{
		mat.SetFloat(propRadius, 0);
	}

	public void SetMaxRadius(float r)
	{
		maxRadius = r;
	}

	/// <param name="t"> Eased progress of the wave, 0..1 </param>
	public override void SetEffectTime(float t)
	{
		mat.SetFloat(propRadius, maxRadius * t);
	}

	/// <summary>
	/// Switches only the renderer: the wave returns itself to its pool after SetActive(false),
	/// and the pool refuses inactive objects.
	/// </summary>
	public override void SetActive(bool on)
	{
		GetComponent<MeshRenderer>().enabled = on;
	}
}
