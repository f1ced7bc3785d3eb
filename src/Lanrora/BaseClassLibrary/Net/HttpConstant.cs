/*
 * Holds one shared transaction id name string for HTTP handling.
 */
namespace Lanrora.BaseClassLibrary.Net
{
    public static class HttpConstant
    {
        public static string transactionId = "Obrotro-TransactionId";
    }
}
