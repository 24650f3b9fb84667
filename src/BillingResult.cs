/// <summary>
/// Immutable pair of a payment outcome and its billing type; OK is an alias of Success, so the two
/// compare equal.
/// </summary>
public class BillingResult
{
    public enum Result
    {
        Success,
        OK = Success,
        Insufficient,
    }

    public Result result { get; }
    public BillingType billingType { get; }

    public BillingResult(Result result, BillingType billingType)
    {
        this.result = result;
        this.billingType = billingType;
    }
}
