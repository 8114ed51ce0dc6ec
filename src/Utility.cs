using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31.GoKitLite;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Shared helpers: angles (in radians) and lerps on Vector2 ranges, random points, probability
/// distributions, rounding, tween stopping, child and component helpers and mesh builders.
/// </summary>
public static class Utility
{
    #region Ranges and angles

    /// <summary>
    /// Random value between range.x and range.y.
    /// </summary>
    public static float RandomFromRange(Vector2 range)
    {
        return Random.Range(range.x, range.y);
    }

    public static float Lerp(Vector2 range, float t)
    {
        return Mathf.Lerp(range.x, range.y, t);
    }

    /// <summary>
    /// Goes past range.x and range.y for t outside 0..1, as overshooting easings need.
    /// </summary>
    public static float LerpUnclamped(this Vector2 range, float t)
    {
        return Mathf.LerpUnclamped(range.x, range.y, t);
    }

    public static float Max(Vector2 v)
    {
        return Mathf.Max(v.x, v.y);
    }

    /// <summary>
    /// Rotates counter-clockwise by the angle in radians.
    /// </summary>
    public static Vector2 Rotate(this Vector2 v, float angle)
    {
        float cos = Mathf.Cos(angle);
        float sin = Mathf.Sin(angle);
        return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
    }

    /// <summary>
    /// Angle in radians from one direction to the other, counter-clockwise positive, in -π..π;
    /// from.Rotate(AngleSigned(from, to)) points along to.
    /// </summary>
    public static float AngleSigned(Vector2 from, Vector2 to)
    {
        return Mathf.Atan2(from.x * to.y - from.y * to.x, from.x * to.x + from.y * to.y);
    }

    /// <summary>
    /// Unsigned angle in radians, 0..π, between two normalized directions.
    /// </summary>
    public static float AngleNormalized(Vector2 from, Vector2 to)
    {
        return Mathf.Acos(Mathf.Clamp(from.x * to.x + from.y * to.y, -1f, 1f));
    }

    /// <summary>
    /// Shortest signed turn in radians from one angle to the other, in -π..π.
    /// </summary>
    public static float DeltaAngle(float from, float to)
    {
        return Mathf.Repeat(to - from + Mathf.PI, Mathf.PI * 2f) - Mathf.PI;
    }

    /// <summary>
    /// Moves the fraction t along the shortest turn between two angles in radians.
    /// </summary>
    public static float LerpAngle(float from, float to, float t)
    {
        return from + DeltaAngle(from, to) * t;
    }

    /// <summary>
    /// Distance from a circle's centre to a chord of the given length.
    /// </summary>
    public static float DistanceToChord(float radius, float chord)
    {
        float halfChord = chord * 0.5f;
        return Mathf.Sqrt(Mathf.Max(0f, radius * radius - halfChord * halfChord));
    }

    /// <summary>
    /// Angle in radians that a chord of the given length spans on a circle.
    /// </summary>
    public static float AngleFromChord(float radius, float chord)
    {
        return 2f * Mathf.Asin(Mathf.Clamp(chord / (2f * radius), -1f, 1f));
    }

    /// <summary>
    /// True when sqrRange.x &lt;= squared distance from center &lt;= sqrRange.y.
    /// </summary>
    public static bool PointInDonut(Vector2 point, Vector2 center, Vector2 sqrRange)
    {
        float sqrDistance = (point - center).sqrMagnitude;
        return sqrDistance >= sqrRange.x && sqrDistance <= sqrRange.y;
    }

    /// <summary>
    /// Bounds are (min, max) pairs, horizontal for x and vertical for y.
    /// </summary>
    public static bool CheckInBounds(Vector2 point, Vector2 horizontalBounds, Vector2 verticalBounds)
    {
        return point.x >= horizontalBounds.x && point.x <= horizontalBounds.y
            && point.y >= verticalBounds.x && point.y <= verticalBounds.y;
    }

    #endregion

    #region Random points

    /// <summary>
    /// Point on the circumference of a circle centred on zero.
    /// </summary>
    public static Vector2 RandomOnCircle(float radius)
    {
        float angle = Random.Range(0f, Mathf.PI * 2f);
        return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
    }

    /// <summary>
    /// Point in a ring centred on zero, at a distance between radiusRange.x and radiusRange.y.
    /// </summary>
    public static Vector2 RandomOnDonut(Vector2 radiusRange)
    {
        return RandomOnCircle(RandomFromRange(radiusRange));
    }

    /// <summary>
    /// Takes the (inner, outer) radii and leaves the random point in their place.
    /// </summary>
    public static void RandomOnDonut(ref Vector2 radiusRangeInPointOut)
    {
        radiusRangeInPointOut = RandomOnDonut(radiusRangeInPointOut);
    }

    /// <summary>
    /// Takes (width, height) and leaves in their place a random point of that box centred on zero.
    /// </summary>
    public static void RandomFromSize(ref Vector2 sizeInPointOut)
    {
        sizeInPointOut = new Vector2((Random.value - 0.5f) * sizeInPointOut.x, (Random.value - 0.5f) * sizeInPointOut.y);
    }

    /// <summary>
    /// Point at least innerRadius from zero, along a random direction up to where that direction
    /// leaves the rect of the given half size. Where the circle reaches past the rect the point lies
    /// on the circle, outside the rect, so callers clamp it.
    /// </summary>
    public static Vector2 RandomInRectAndCircleRange(Vector2 halfSize, float innerRadius)
    {
        Vector2 direction = RandomOnCircle(1f);
        float toBorderX = direction.x != 0f ? halfSize.x / Mathf.Abs(direction.x) : float.MaxValue;
        float toBorderY = direction.y != 0f ? halfSize.y / Mathf.Abs(direction.y) : float.MaxValue;
        float toBorder = Mathf.Min(toBorderX, toBorderY);
        return direction * Random.Range(innerRadius, Mathf.Max(innerRadius, toBorder));
    }

    /// <summary>
    /// Width and height may be negative; the point then lies left of x or below y.
    /// </summary>
    public static Vector2 GetRandomPoint(Rect rect)
    {
        return new Vector2(rect.x + Random.value * rect.width, rect.y + Random.value * rect.height);
    }

    /// <summary>
    /// One of the two perpendiculars of v, of the same length, chosen at random.
    /// </summary>
    public static Vector2 GetRandomPerpendicular(Vector2 v)
    {
        return Random.value < 0.5f ? new Vector2(-v.y, v.x) : new Vector2(v.y, -v.x);
    }

    /// <summary>
    /// Shuffles the array in place.
    /// </summary>
    public static void RandomizeOrder<T>(T[] array)
    {
        for (int i = array.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T tmp = array[i];
            array[i] = array[j];
            array[j] = tmp;
        }
    }

    /// <summary>
    /// Moves m distinct elements of source, picked at random, into destination[0..m-1]: they are
    /// taken out of source, which keeps the others in their order. With m above source.Count only
    /// source.Count are moved.
    /// </summary>
    public static void SelectRandomMfromN<T>(IList<T> source, T[] destination, int m)
    {
        int selected = 0;
        for (int i = 0; i < source.Count && selected < m; )
        {
            // Each element is taken with probability (still needed) / (still left).
            if (Random.Range(0, source.Count - i) < m - selected)
            {
                destination[selected++] = source[i];
                source.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }

    #endregion

    #region Probabilities

    /// <summary>
    /// Sum is the total of probabilities. Fails when one is negative or the sum exceeds the total
    /// (100 in percents, else 1) by more than epsilon. A smaller sum passes: the rest is a dead zone
    /// where DiceRoll returns -1.
    /// </summary>
    public static bool ValidateProbabilities(float[] probabilities, bool inPercents, float epsilon, out float sum)
    {
        float total = inPercents ? 100f : 1f;
        bool valid = true;
        sum = 0f;
        for (int i = 0; i < probabilities.Length; i++)
        {
            if (probabilities[i] < 0f)
            {
                valid = false;
            }
            sum += probabilities[i];
        }

        return valid && sum <= total + epsilon;
    }

    /// <summary>
    /// Converts percents to fractions in place and returns the same array. The sum is not scaled to
    /// 1, so a dead zone stays.
    /// </summary>
    public static float[] NormalizeProbabilities(float[] probabilities)
    {
        for (int i = 0; i < probabilities.Length; i++)
        {
            probabilities[i] *= 0.01f;
        }

        return probabilities;
    }

    /// <summary>
    /// Running sums: element i is the upper bound of outcome i.
    /// </summary>
    public static float[] ConvertProbabilitiesToDistribution(float[] probabilities)
    {
        var distribution = new float[probabilities.Length];
        float sum = 0f;
        for (int i = 0; i < probabilities.Length; i++)
        {
            sum += probabilities[i];
            distribution[i] = sum;
        }

        return distribution;
    }

    /// <summary>
    /// Index of the outcome a random value falls in, outcomes of probability 0 never chosen, or -1
    /// for the dead zone past the last bound.
    /// </summary>
    public static int DiceRoll(float[] distribution, float[] probabilities)
    {
        float roll = Random.value;
        for (int i = 0; i < distribution.Length; i++)
        {
            if (roll < distribution[i] && probabilities[i] > 0f)
            {
                return i;
            }
        }

        return -1;
    }

    #endregion

    #region Numbers and arrays

    public static int RoundToInt(double value)
    {
        return (int)Math.Round(value);
    }

    public static long RoundToLong(double value)
    {
        return (long)Math.Round(value);
    }

    /// <summary>
    /// Number of set bits.
    /// </summary>
    public static int GetHammingWeight(int value)
    {
        uint v = (uint)value;
        int count = 0;
        while (v != 0)
        {
            v &= v - 1;
            count++;
        }

        return count;
    }

    /// <summary>
    /// array[i] = start + i * step.
    /// </summary>
    public static void FillArrayWithIncreasingValues(int[] array, int start, int step)
    {
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = start + i * step;
        }
    }

    /// <summary>
    /// One element more than increments: [0] is baseValue and [n] adds the first n increments.
    /// </summary>
    public static float[] GetIncrementingArrayWithBaseValue(float baseValue, float[] increments)
    {
        var result = new float[increments.Length + 1];
        result[0] = baseValue;
        for (int i = 0; i < increments.Length; i++)
        {
            result[i + 1] = result[i] + increments[i];
        }

        return result;
    }

    /// <summary>
    /// True when value shares at least one flag with types.
    /// </summary>
    public static bool HasType(this MissionTrackingType value, MissionTrackingType types)
    {
        return (value & types) != 0;
    }

    /// <summary>
    /// Hex digits RRGGBBAA without '#', as rich text colour tags take them.
    /// </summary>
    public static string ToHexStr(Color32 color)
    {
        return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", color.r, color.g, color.b, color.a);
    }

    #endregion

    #region Objects

    /// <summary>
    /// True only for a reference that was never set; unlike Unity's == null, false for a destroyed
    /// object.
    /// </summary>
    public static bool IsRealNull(object obj)
    {
        return ReferenceEquals(obj, null);
    }

    /// <summary>
    /// Stops the tween if tweenId holds one, then sets tweenId to -1. With stopCompleted the tween
    /// is brought to its end first.
    /// </summary>
    public static void CheckStopTween(ref int tweenId, bool stopCompleted = false)
    {
        if (tweenId != -1)
        {
            GoKitLite.instance.stopTween(tweenId, stopCompleted);
            tweenId = -1;
        }
    }

    public static void SetGameObjectsActive(GameObject[] gameObjects, bool active)
    {
        for (int i = 0; i < gameObjects.Length; i++)
        {
            gameObjects[i].SetActive(active);
        }
    }

    /// <summary>
    /// Direct children that hold a T on themselves or below, inactive ones included.
    /// </summary>
    public static List<GameObject> GetDirectChildrenWithComponentInChildren<T>(this GameObject go) where T : Component
    {
        var result = new List<GameObject>();
        Transform tr = go.transform;
        for (int i = 0; i < tr.childCount; i++)
        {
            Transform child = tr.GetChild(i);
            if (child.GetComponentInChildren<T>(true) != null)
            {
                result.Add(child.gameObject);
            }
        }

        return result;
    }

    /// <summary>
    /// The T of each direct child that has one, in sibling order.
    /// </summary>
    public static T[] GetComponentsInDirectChildren<T>(GameObject go) where T : Component
    {
        var result = new List<T>();
        Transform tr = go.transform;
        for (int i = 0; i < tr.childCount; i++)
        {
            T component = tr.GetChild(i).GetComponent<T>();
            if (component != null)
            {
                result.Add(component);
            }
        }

        return result.ToArray();
    }

    /// <summary>
    /// Destroys every direct child of parent except the given one, which may be null.
    /// </summary>
    public static void DestroyAllChildrenExcept(GameObject parent, GameObject except)
    {
        Transform tr = parent.transform;
        for (int i = 0; i < tr.childCount; i++)
        {
            GameObject child = tr.GetChild(i).gameObject;
            if (child != except)
            {
                Object.Destroy(child);
            }
        }
    }

    /// <summary>
    /// Destroys every component of type T or derived from it, on go and below.
    /// </summary>
    public static void DestroyComponentsDerivedFrom<T>(GameObject go) where T : Component
    {
        T[] components = go.GetComponentsInChildren<T>(true);
        for (int i = 0; i < components.Length; i++)
        {
            Object.Destroy(components[i]);
        }
    }

    /// <summary>
    /// Makes the rect fill its parent: anchors at the parent's corners, no offsets.
    /// </summary>
    public static void ScretchToParent(RectTransform rt)
    {
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.anchoredPosition = Vector2.zero;
        rt.sizeDelta = Vector2.zero;
    }

    /// <summary>
    /// The sprite's rect in its texture as fractions: (u, v, width, height), for shaders that sample
    /// the sprite from an atlas.
    /// </summary>
    public static Vector4 GetSpriteOffsetAndSize(Sprite sprite)
    {
        Rect rect = sprite.textureRect;
        float width = sprite.texture.width;
        float height = sprite.texture.height;
        return new Vector4(rect.x / width, rect.y / height, rect.width / width, rect.height / height);
    }

    #endregion

    #region Meshes

    /// <summary>
    /// Ring centred on zero in the XY plane, from innerRadius to outerRadius, in segments quads.
    /// u runs once round the ring (0 to 1), v from the inner (0) to the outer edge (1). Triangles
    /// wind clockwise as seen from the default camera (front faces), or the other way with
    /// flipFaces.
    /// </summary>
    public static Mesh GenerateDonutMesh(int segments, float innerRadius, float outerRadius, bool flipFaces)
    {
        // One inner and one outer vertex per step; the seam is doubled so u reaches 1.
        var vertices = new Vector3[(segments + 1) * 2];
        var uv = new Vector2[vertices.Length];
        var triangles = new int[segments * 6];

        for (int i = 0; i <= segments; i++)
        {
            float u = (float)i / segments;
            float angle = u * Mathf.PI * 2f;
            float cos = Mathf.Cos(angle);
            float sin = Mathf.Sin(angle);

            vertices[i * 2] = new Vector3(cos * innerRadius, sin * innerRadius, 0f);
            vertices[i * 2 + 1] = new Vector3(cos * outerRadius, sin * outerRadius, 0f);
            uv[i * 2] = new Vector2(u, 0f);
            uv[i * 2 + 1] = new Vector2(u, 1f);
        }

        for (int i = 0; i < segments; i++)
        {
            int inner = i * 2, outer = i * 2 + 1, nextInner = i * 2 + 2, nextOuter = i * 2 + 3;
            SetTriangle(triangles, i * 6, inner, nextOuter, outer, flipFaces);
            SetTriangle(triangles, i * 6 + 3, inner, nextInner, nextOuter, flipFaces);
        }

        return BuildMesh("Donut", vertices, uv, triangles);
    }

    /// <summary>
    /// Filled disc centred on zero with only rim vertices (segments of them), as a triangle fan
    /// from the first: segments - 2 triangles, no centre vertex. uv maps the disc's bounding square
    /// to 0..1. Winding as in GenerateDonutMesh.
    /// </summary>
    public static Mesh GenerateCircleMinPolygonsFromFirst(int segments, float radius, bool flipFaces)
    {
        var vertices = new Vector3[segments];
        var uv = new Vector2[segments];
        var triangles = new int[(segments - 2) * 3];

        for (int i = 0; i < segments; i++)
        {
            float angle = (float)i / segments * Mathf.PI * 2f;
            float cos = Mathf.Cos(angle);
            float sin = Mathf.Sin(angle);

            vertices[i] = new Vector3(cos * radius, sin * radius, 0f);
            uv[i] = new Vector2(cos * 0.5f + 0.5f, sin * 0.5f + 0.5f);
        }

        for (int i = 1; i < segments - 1; i++)
        {
            SetTriangle(triangles, (i - 1) * 3, 0, i + 1, i, flipFaces);
        }

        return BuildMesh("Circle", vertices, uv, triangles);
    }

    /// <summary>
    /// Builds a width x height quad in the XY plane, centred on the object or with its bottom left
    /// corner there, with u running over uRange from left to right and v over vRange from bottom to
    /// top; puts it in the object's MeshFilter and returns the MeshRenderer's own material instance
    /// for the shader's parameters.
    /// </summary>
    public static Material GenerateMeshAndPrepareRendererForQuadShaderEffect(GameObject go, float width, float height, bool centered, Vector2 uRange, Vector2 vRange)
    {
        float left = centered ? -width * 0.5f : 0f;
        float bottom = centered ? -height * 0.5f : 0f;

        var vertices = new Vector3[]
        {
            new Vector3(left, bottom, 0f),
            new Vector3(left, bottom + height, 0f),
            new Vector3(left + width, bottom + height, 0f),
            new Vector3(left + width, bottom, 0f)
        };
        var uv = new Vector2[]
        {
            new Vector2(uRange.x, vRange.x),
            new Vector2(uRange.x, vRange.y),
            new Vector2(uRange.y, vRange.y),
            new Vector2(uRange.y, vRange.x)
        };
        var triangles = new int[] { 0, 1, 2, 0, 2, 3 };

        go.GetComponent<MeshFilter>().mesh = BuildMesh("Quad", vertices, uv, triangles);
        return go.GetComponent<MeshRenderer>().material;
    }

    private static void SetTriangle(int[] triangles, int index, int a, int b, int c, bool flip)
    {
        triangles[index] = a;
        triangles[index + 1] = flip ? c : b;
        triangles[index + 2] = flip ? b : c;
    }

    private static Mesh BuildMesh(string name, Vector3[] vertices, Vector2[] uv, int[] triangles)
    {
        var mesh = new Mesh();
        mesh.name = name;
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        return mesh;
    }

    #endregion
}
