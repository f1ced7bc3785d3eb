/*
 * Encrypt takes the additional data first. Decrypt must give an empty string, not an exception,
 * when that data differs or the text is not base64.
 */
using Lanrora.BaseClassLibrary.Utility;
using Xunit;

public class EncryptionDecryptionTests
{
    [Fact]
    public void SavedTokenRoundTripsWithItsAdditionalData()
    {
        IEncryptionDecryptionHelper helper = new EncryptionDecryptionFactory().GetDecryptionHelper(true);

        string encrypted = helper.Encrypt("user@store", "refresh-token");

        Assert.NotEqual("refresh-token", encrypted);
        Assert.Equal("refresh-token", helper.Decrypt("user@store", encrypted));
        Assert.Equal("", helper.Decrypt("someone-else", encrypted));
        Assert.Equal("", helper.Decrypt("user@store", "not base64"));
    }
}
