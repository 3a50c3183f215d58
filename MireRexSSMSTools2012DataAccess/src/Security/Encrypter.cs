using System;
using System.IO;
using System.Security.Cryptography;

namespace MireRex.SSMSTools2012.DataAccess.Security
{
    /// <summary>
    /// Encrypts and decrypts the copy files with AES. The key comes from the password through
    /// Rfc2898DeriveBytes and a random salt; the file starts with the salt, the IV and a check
    /// value derived with the key, so that a wrong password is told before anything is written.
    /// </summary>
    public class Encrypter : IDisposable
    {
        #region Constants

        private const int SALT_LENGTH = 16;
        private const int IV_LENGTH = 16;
        private const int KEY_LENGTH = 32;
        private const int CHECK_LENGTH = 32;
        private const int ITERATIONS = 10000;
        private const int BUFFER_LENGTH = 81920;

        #endregion

        #region Events

        public delegate void EncryptionStatusEvent(long CurrentBytesRed, long TotalBytes);
        public delegate void DecryptionStatusEvent(long CurrentBytesRed, long TotalBytes);

        /// <summary>
        /// Raised after each block of the origin file is encrypted.
        /// </summary>
        public event EncryptionStatusEvent EncryptionStatus;

        /// <summary>
        /// Raised after each block of the origin file is decrypted.
        /// </summary>
        public event DecryptionStatusEvent DecryptionStatus;

        #endregion

        #region Public Methods

        public void EncryptFile(string OriginFile, string DestinationFile, string Password)
        {
            byte[] salt = new byte[SALT_LENGTH];
            byte[] key = null;
            byte[] check = null;

            try
            {
                using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(salt);
                }
                Encrypter.DeriveKey(Password, salt, out key, out check);

                using (Aes aes = Aes.Create())
                using (FileStream input = File.OpenRead(OriginFile))
                using (FileStream output = File.Create(DestinationFile))
                {
                    aes.GenerateIV();
                    output.Write(salt, 0, salt.Length);
                    output.Write(aes.IV, 0, aes.IV.Length);
                    output.Write(check, 0, check.Length);

                    using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(key, aes.IV), CryptoStreamMode.Write))
                    {
                        Encrypter.CopyStream(input, crypto, (current, total) => { if (this.EncryptionStatus != null) { this.EncryptionStatus(current, total); } });
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Decrypts a file written by EncryptFile. Throws a CryptographicException, and writes
        /// nothing, when the password is not the one the file was encrypted with.
        /// </summary>
        public void DecryptFile(string OriginFile, string DestinationFile, string Password)
        {
            byte[] salt = new byte[SALT_LENGTH];
            byte[] iv = new byte[IV_LENGTH];
            byte[] fileCheck = new byte[CHECK_LENGTH];
            byte[] key = null;
            byte[] check = null;

            try
            {
                using (FileStream input = File.OpenRead(OriginFile))
                {
                    if (input.Read(salt, 0, salt.Length) != salt.Length || input.Read(iv, 0, iv.Length) != iv.Length || input.Read(fileCheck, 0, fileCheck.Length) != fileCheck.Length)
                    {
                        throw new CryptographicException("The file is not an encrypted copy file.");
                    }

                    Encrypter.DeriveKey(Password, salt, out key, out check);
                    for (int index = 0; index < check.Length; index++)
                    {
                        if (check[index] != fileCheck[index])
                        {
                            throw new CryptographicException("The password is not the one the file was encrypted with.");
                        }
                    }

                    using (Aes aes = Aes.Create())
                    using (FileStream output = File.Create(DestinationFile))
                    using (CryptoStream crypto = new CryptoStream(output, aes.CreateDecryptor(key, iv), CryptoStreamMode.Write))
                    {
                        Encrypter.CopyStream(input, crypto, (current, total) => { if (this.DecryptionStatus != null) { this.DecryptionStatus(current, total); } });
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void Dispose()
        {
            this.EncryptionStatus = null;
            this.DecryptionStatus = null;
        }

        #endregion

        #region Private Methods

        private static void DeriveKey(string Password, byte[] Salt, out byte[] Key, out byte[] Check)
        {
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(Password, Salt, ITERATIONS, HashAlgorithmName.SHA256))
            {
                Key = derive.GetBytes(KEY_LENGTH);
                Check = derive.GetBytes(CHECK_LENGTH);
            }
        }

        /// <summary>
        /// Copies the rest of Input into Output, reporting the bytes of Input read so far.
        /// </summary>
        private static void CopyStream(Stream Input, Stream Output, Action<long, long> Status)
        {
            byte[] buffer = new byte[BUFFER_LENGTH];
            int read = 0;

            while ((read = Input.Read(buffer, 0, buffer.Length)) > 0)
            {
                Output.Write(buffer, 0, read);
                Status(Input.Position, Input.Length);
            }
        }

        #endregion
    }
}
