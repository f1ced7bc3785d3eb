/*
 * Hands out an encryption helper chosen by a flag: true gives the user-scoped ProtectedData
 * helper, false gives the helper that protects data only within the current process.
 */
namespace Lanrora.BaseClassLibrary.Utility
{
    public interface IEncryptionDecryptionFactory
    {
        IEncryptionDecryptionHelper GetDecryptionHelper(bool bGetEncryptionHelper);
    }
    public class EncryptionDecryptionFactory : IEncryptionDecryptionFactory
    {
        public IEncryptionDecryptionHelper GetDecryptionHelper(bool bGetEncryptionHelper)
        {
            if (bGetEncryptionHelper) 
                return new EncryptionDecryptionHelper();
            else
                return new EncryptionDecryptionHelperNoTokenSaving();
        }
    }
}
