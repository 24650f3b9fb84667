// Who bears the cost of a play: FREE, Free and witharcade all name free play granted by the arcade's operator setting.
public enum BillingType
{
    None,
    Credit,
    Paseli,
    FREE,
    Free = FREE,
    witharcade = FREE,
}
