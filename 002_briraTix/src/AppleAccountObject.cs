/// <summary>
/// The Apple account a sign-in returned, with the e-mail and name kept from earlier sign-ins
/// when Apple leaves them out.
/// </summary>
public class AppleAccountObject
{
    public string CredentialState;
    public string IdentityToken;
    public string AppleId;
    public string AuthorizationCode;
    public string[] AuthorizationScopes;
    public string Email;
    public string FirstName;
    public string LastName;
}
