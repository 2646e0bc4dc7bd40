namespace Utils.Interfaces
{
    /// <summary>
    /// Identita prihlaseneho uzivatele, jak ji ctou volajici.
    /// </summary>
    public interface IUserIdentity
    {
        int IdUser { get; }
        int IdAdminUser { get; }
        string ShortName { get; }
        string DisplayName { get; }
        string LangCode { get; }
        string AuthName { get; }
    }
}
