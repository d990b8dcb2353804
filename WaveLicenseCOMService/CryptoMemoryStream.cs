using System.Security.Cryptography;

namespace WaveLicenseCOMService
{
    class CryptoMemoryStream
    {

        private byte[] Encrypt(string PlainText, SymmetricAlgorithm key)
        {
            System.IO.MemoryStream msEncrypt = new System.IO.MemoryStream();
            CryptoStream csEncrypt = new CryptoStream(msEncrypt, key.CreateEncryptor(), CryptoStreamMode.Write);
            System.IO.StreamWriter sw = new System.IO.StreamWriter(csEncrypt);
            // WriteLine appends a newline, and Decrypt reads back only the first line, so plain
            // text containing a line break comes back cut short.
            sw.WriteLine(PlainText);

            //cleanup
            sw.Close();
            // Closing the writer already closed the CryptoStream, which wrote the final padded
            // block. ToArray still works on a closed MemoryStream.
            csEncrypt.Close();

            //Return the encrypted bytes from the memory stream.
            byte[] CipherText = msEncrypt.ToArray();
            msEncrypt.Close();
            return CipherText;
        }


        private string Decrypt(byte[] CypherText, SymmetricAlgorithm key)
        {
            // Create the streams used for decryption.
            System.IO.MemoryStream msDecrypt = new System.IO.MemoryStream(CypherText);
            CryptoStream csDecrypt = new CryptoStream(msDecrypt, key.CreateDecryptor(), CryptoStreamMode.Read);
            System.IO.StreamReader sr = new System.IO.StreamReader(csDecrypt);

            // Read the decrypted bytes from the decrypting stream
            // and place them in a string.
            string plaintext = sr.ReadLine();

            //cleanup
            sr.Close();
            csDecrypt.Close();
            msDecrypt.Close();
            
            return plaintext;
        }
    }
}
