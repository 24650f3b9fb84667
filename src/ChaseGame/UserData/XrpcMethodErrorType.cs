/*
 * Server call outcomes; None, NON_ERROR and Template are one value.
 */
namespace ChaseGame.UserData
{
    public enum XrpcMethodErrorType
    {
        None = 0,
        NON_ERROR = None,
        Template = None,
        Http404,
        Connection,
        Conflict,
        Unknown,
    }
}
