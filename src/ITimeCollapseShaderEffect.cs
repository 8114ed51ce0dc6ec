/// <summary>
/// The full-screen wave effect of Time Collapse; implemented by a FullScreenShaderEffect.
/// </summary>
public interface ITimeCollapseShaderEffect
{
    void SetMaxRadius(float r);
    void SetActive(bool on);
    void SetEffectTime(float t);
}
