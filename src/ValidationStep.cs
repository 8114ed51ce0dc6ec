/// <summary>
/// Receipt validation steps in the order they are checked.
/// </summary>
public enum ValidationStep
{
    Validator,
    ProductId,
    Transaction
}
