/*
 * Result codes for a login attempt, used to choose its error message.
 */
namespace cz.belletix.isor.Frame
{
    public enum AuthResult
    {
        Ok = 0,
        UserNotFound = 1,
        AuthTypeDenied = 2,
        Failed = 3,
    }
}
