/// <summary>
/// How the values of several slots or effects are combined into one.
/// </summary>
public enum AggregationType
{
    Min,
    Max,
    Sum,
    Product
}
