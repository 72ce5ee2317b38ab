/*
 * Names two authentication choices: a password or a private key.
 */
namespace SDK
{
    public enum AuthenticationType
    {
        Password,

        PrivateKey,
    }
}
