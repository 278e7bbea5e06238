// Stand-in for the code's own credential cipher, whose key is not in this code.
// It decodes nothing: the credential is handed on unchanged.
namespace OneApp.IGCCNext.CoreLibrary.CLI
{
    static class StringCipher
    {
        public static string Decrypt(string cipherText)
        {
            return cipherText;
        }
    }
}
