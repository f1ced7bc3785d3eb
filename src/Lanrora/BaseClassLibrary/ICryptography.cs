using System;

namespace Lanrora.BaseClassLibrary
{
    /// <summary>
    /// Interface for encrypting and decrypting data
    /// </summary>
    public interface ICryptography
    {
        /// <summary>
        /// Encrypts the data using the given entropy
        /// </summary>
        /// <param name="Data">Data to encrypt</param>
        /// <param name="entropy">Entropy used for encryption</param>
        /// <returns>Encrypted data</returns>
        string Encrypt(string Data, byte[] entropy);

        /// <summary>
        /// Decrypts the data using the given entropy
        /// </summary>
        /// <param name="Data">Data to decrypt</param>
        /// <param name="entropy">Entropy used for decryption</param>
        /// <returns>Decrypted data</returns>
        string Decrypt(string Data, byte[] entropy);

        /// <summary>
        /// Generates the entropy from the given data and guid
        /// </summary>
        /// <param name="additionalData">Additional data for the entropy</param>
        /// <param name="guid">Guid for the entropy</param>
        /// <returns>Generated entropy</returns>
        byte[] GenerateEntropy(string additionalData, string guid);
    }
}
