using UnityEngine;

/// <summary>
/// Base class for Full Screen screenspace shader effects.
/// Handles caching of shader properties.
/// </summary>
public abstract class FullScreenShaderEffect : MonoBehaviour
{
	/// <summary>
	/// Initialize the specified effect. (Set up material and local variables)
	/// </summary>
	protected virtual void Init()
	{
	}
	/// <summary>
	/// Awake this instance.
	/// Initializes this instance, caches shader properties
	/// and sets up constant shader properties.
	/// </summary>
	void Awake()
	{
		Init();
		// Init runs first so the material and local state exist before property ids are cached.
		CachePropertiesIds();
		// Runs after caching so constant values can be set through the cached ids.
		SetUpConstProperties();
	}
	/// <summary>
	/// Caches the properties IDs.
	/// </summary>
	protected abstract void CachePropertiesIds();
	/// <summary>
	/// Sets up constant shader properties.
	/// </summary>
	protected abstract void SetUpConstProperties();
	/// <summary>
	/// Sets the effect time to animate it.
	/// </summary>
	public abstract void SetEffectTime(float t);
	/// <summary>
	/// Sets the effect active/deactive.
	/// Works like a standrad method for set active for game objects.
	/// But allows to override with other logic.
	/// For example, can implement fade in/out - turning on/off effect
	/// by interpolating it with fade in time.
	/// </summary>
	public virtual void SetActive(bool on)
	{
		// Deactivating the GameObject disables every component and child on it, not just this
		// effect.
		this.gameObject.SetActive(on);
	}
}
