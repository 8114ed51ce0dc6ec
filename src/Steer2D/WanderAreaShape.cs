namespace Steer2D
{
    /// <summary>
    /// Shape of the area Wander picks its offsets from.
    /// </summary>
    public enum WanderAreaShape
    {
        Box,
        Circle
    }
}
