/// <summary>
/// A screen effect that blends to greyscale: 0 is full colour, 1 is full grey.
/// </summary>
public interface IGreyscaleEffectProvider
{
    void SetGreyscaleFactor(float f);
}
