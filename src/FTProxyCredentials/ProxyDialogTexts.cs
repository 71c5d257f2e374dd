namespace FTProxyCredentials
{
    /// <summary>
    /// The texts of the proxy credentials dialog, in the caller's language.
    /// </summary>
    public class ProxyDialogTexts
    {
    }
}
