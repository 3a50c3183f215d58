/*
 * Carries a folder of three files through ZipCompressor and Encrypter and back again, then checks
 * that the file names and bytes match. It also checks that a wrong password throws
 * CryptographicException and creates no output file. Each test instance gets its own temp root:
 * the constructor creates it and Dispose deletes it recursively, so xUnit's fresh instance per
 * test keeps runs apart. Encrypt also checks that the progress events reach their totals: three
 * files compressed and every byte of the zip encrypted.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using MireRex.SSMSTools2012.DataAccess.Compression;
using MireRex.SSMSTools2012.DataAccess.Security;
using Xunit;

namespace MireRex.Tests
{
    /// <summary>
    /// Carries a copy folder the way the copy wizard writes it (zip, then encryption) and the
    /// paste wizard reads it (decryption into "folder.mmc", then unzip into the folder).
    /// </summary>
    public class CopyFileTransportTests : IDisposable
    {
        /// <summary>
        /// A new GUID in "N" form (32 hex digits, no dashes) for each instance keeps runs from
        /// sharing or reusing a folder.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "MireRexTransport_" + Guid.NewGuid().ToString("N"));

        public CopyFileTransportTests()
        {
            Directory.CreateDirectory(this._root);
        }

        public void Dispose()
        {
            Directory.Delete(this._root, true);
        }

        private string WriteCopyFolder()
        {
            string folder = Path.Combine(this._root, "Copy_2024-01-02_03-04-05-006");
            Directory.CreateDirectory(folder);
            // Three kinds of content are written: highly repetitive JSON text, 200000 bytes of a
            // cycling pattern (i * 7 % 251 stays within 0..250), and a zero-length file that must
            // still come back as an empty file.
            File.WriteAllText(Path.Combine(folder, "Tables.json"), string.Concat(Enumerable.Repeat("{\"TableSchema\":\"dbo\",\"TableName\":\"Orders\"},", 500)));
            File.WriteAllBytes(Path.Combine(folder, "dbo.Orders.Values.json"), Enumerable.Range(0, 200000).Select(i => (byte)(i * 7 % 251)).ToArray());
            File.WriteAllBytes(Path.Combine(folder, "Empty.json"), new byte[0]);
            return folder;
        }

        private string Encrypt(string Folder, string Password)
        {
            // The zip and the encrypted file sit beside the folder, named by appending .mmc and
            // .mec.
            string zip = Folder + ".mmc";
            string encrypted = Folder + ".mec";
            int lastFile = 0;
            long lastByte = 0;

            using (ZipCompressor compressor = new ZipCompressor())
            {
                // Each handler keeps the latest progress value and also asserts the total on every
                // call: 3 files for compression, and the zip's length in bytes for encryption.
                compressor.CompressionStatus += (current, quantity) => { lastFile = current; Assert.Equal(3, quantity); };
                Assert.True(compressor.Compress(Folder, zip, 9, true, true));
            }
            using (Encrypter encrypter = new Encrypter())
            {
                encrypter.EncryptionStatus += (current, total) => { lastByte = current; Assert.Equal(new FileInfo(zip).Length, total); };
                encrypter.EncryptFile(zip, encrypted, Password);
            }

            // These are checked after both using blocks, so the last reported values must equal
            // the totals; progress that stopped short fails here.
            Assert.Equal(3, lastFile);
            Assert.Equal(new FileInfo(zip).Length, lastByte);
            return encrypted;
        }

        [Fact]
        public void CopyFolderComesBackByteForByteThroughZipAndEncryption()
        {
            string copyFolder = this.WriteCopyFolder();
            string encrypted = this.Encrypt(copyFolder, "secret password");
            string pasteFolder = Path.Combine(this._root, "Paste_2024-01-02_03-04-05-007");
            Directory.CreateDirectory(pasteFolder);

            using (Encrypter decrypter = new Encrypter())
            {
                // Decrypts into pasteFolder + ".mmc", the name the paste side reads, and then
                // unzips that file into the empty paste folder.
                decrypter.DecryptFile(encrypted, pasteFolder + ".mmc", "secret password");
            }
            using (ZipCompressor compressor = new ZipCompressor())
            {
                Assert.True(compressor.Decompress(pasteFolder + ".mmc", pasteFolder, true));
            }

            // Directory.GetFiles does not guarantee an order, so names are compared sorted; each
            // file is then compared byte for byte, and no subdirectory may appear in the paste
            // folder.
            Assert.Equal(Directory.GetFiles(copyFolder).Select(Path.GetFileName).OrderBy(n => n), Directory.GetFiles(pasteFolder).Select(Path.GetFileName).OrderBy(n => n));
            foreach (string file in Directory.GetFiles(copyFolder))
            {
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(pasteFolder, Path.GetFileName(file))));
            }
            Assert.Empty(Directory.GetDirectories(pasteFolder));
        }

        [Fact]
        public void WrongPasswordThrowsAndWritesNothing()
        {
            string encrypted = this.Encrypt(this.WriteCopyFolder(), "secret password");
            string output = Path.Combine(this._root, "Paste.mmc");

            using (Encrypter decrypter = new Encrypter())
            {
                // Only the case of the last letter differs from the password used to encrypt, and
                // the test expects decryption to fail.
                Assert.Throws<CryptographicException>(() => decrypter.DecryptFile(encrypted, output, "secret passworD"));
            }
            // The failed decryption must leave no output file behind.
            Assert.False(File.Exists(output));
        }
    }
}
