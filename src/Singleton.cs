using UnityEngine;

/// <summary>
/// Inherit from this base class to create a singleton.
/// e.g. public class MyClassName : Singleton<MyClassName> {}
/// </summary>
public abstract class Singleton<T> : MonoBehaviour 
	where T : MonoBehaviour
{
	private static T _instance;

	protected Singleton() {}

	public static T Instance
	{
		get
		{
			// Unity's overloaded null check also treats a destroyed instance as null, so access
			// after destruction reaches this branch.
			if (_instance == null)
			{
				string componentName = typeof(T).Name;

				// If not found, autocreate the singleton game object
				// This will load prefab from Resources/Singleton with the given name
				T prefab = Resources.Load<T>("Singletons/" + componentName);

				// A reference that is destroyed but not truly null means the singleton was torn
				// down, usually during shutdown.
				if (!Utility.IsRealNull(_instance)) Logger.LogErrorFormat(null, "Tried to create Singleton {0} after it was destroyed. You should not reference Singletons in OnDestroy() methods", componentName);
				if (prefab == null) Logger.LogError("Singleton prefab not found " + componentName);
				else
				{
					// The instance is assigned here and again by Awake through InternalInit; both
					// point at the same component.
					_instance = Object.Instantiate(prefab);
					_instance.name = componentName;
					DontDestroyOnLoad(_instance.gameObject);
				}
			}

			return _instance;
		}
	}

	public static bool Initialized
	{
		get { return _instance != null; }
	}

	private void Awake()
	{
		// The second test lets Awake pass for the instance already created by the Instance getter.
		if (_instance == null || _instance == GetComponent<T>())
		{
			InternalInit();
		}
		else
		{
			Logger.LogError("Multiple singletons found. Removing duplicate " + name, this);
			// Keeps the first instance and removes the whole duplicate object.
			Destroy(gameObject);
		}
	}

	private void InternalInit()
	{
		// Prefabs may contain non-singleton version of this script, so we only update the reference upon Awake()
		_instance = GetComponent<T>();

		DontDestroyOnLoad(gameObject);

		Init();
	}

	protected virtual void Init() {}
}
