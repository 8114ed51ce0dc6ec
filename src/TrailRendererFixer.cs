/*
 * Each time the object is enabled, sets the trail time to 0 for one frame and then restores the
 * cached value, so points left from before the disable are dropped.
 */
using UnityEngine;
using System.Collections;

[DisallowMultipleComponent]
[RequireComponent(typeof(TrailRenderer))]
public class TrailRendererFixer : MonoBehaviour
{
    private TrailRenderer trail;
    private float time;

    private void Awake()
    {
        trail = GetComponent<TrailRenderer>();
        // Caches the inspector value that the coroutine restores.
        time = trail.time;
    }

    private void OnEnable()
    {
        StartCoroutine(GetResetTrailsRoutine());
    }

    private IEnumerator GetResetTrailsRoutine()
    {
        trail.time = 0;
        yield return null;
        trail.time = time;
    }

    public void SetTime(float time)
    {
        // Updating the cache as well keeps a later re-enable from restoring the old time.
        this.time = time;
        trail.time = time;
    }
}
