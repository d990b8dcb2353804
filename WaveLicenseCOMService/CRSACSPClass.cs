using System;
using System.Text;
using System.Security.Cryptography;


namespace WaveLicenseCOMService
{
    /// <summary>
    /// RSA helpers over one named key container. Encrypt and decrypt open it in the machine key
    /// store. Opening a missing container creates a new key pair, so text encrypted before a delete
    /// cannot be decrypted after.
    /// </summary>
    class CRSACSPClass
    {
        private const string ContainerName = "WaveLicenseKeyContainer";


        //**********************
        //* DeleteKeyFromContainer
        //* delete the key pair from the container
        //* ContainerName : WaveLicenseKeyContainer
        //**********************
        public static void DeleteKeyFromContainer()
        {
            WaveLicenseWrapper.LogEvent("In DeleteKeyFromContainer(), enter");

            // Create the CspParameters object and set the key container
            // name used to store the RSA key pair
            CspParameters cp = new CspParameters();
            // There is no UseMachineKeyStore flag, so this opens the container in the current
            // user's store, not the machine store that RSAEncrypt and RSADecrypt use.
            cp.KeyContainerName = ContainerName;

            // Create a new instance of RSACryptoServiceProvider that accesses
            // the key container.
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(cp);

            // Delete the key entry in the container.
            rsa.PersistKeyInCsp = false;

            // Call Clear to release Resources and delete the key from the container.
            rsa.Clear();

            WaveLicenseWrapper.LogEvent("In DeleteKeyFromContainer(), exit");
        }

        //**********************
        //* RSAEncrypt
        //* public key is loaded from key containter
        //**********************
        public static string RSAEncrypt(string String2Encrypt)
        {
            WaveLicenseWrapper.LogEvent("in RSAEncrypt(), enter...");
            
            string ret_Data = "";

            try
            {
                // Now convert the uniEncoded value to bytes to be encrypted.
                UnicodeEncoding uniEncoding = new UnicodeEncoding();
                // PKCS#1 v1.5 allows at most the modulus size minus 11 bytes. With a 1024-bit key
                // that is 117 bytes, so 58 UTF-16 characters.
                byte[] bytesToEncrypt = uniEncoding.GetBytes(String2Encrypt);

                // Encrypt the data in bytesToEncrypt and set the result in encryptedBytes.
                // Add the key container name for rsa key pair.
                CspParameters cp = new CspParameters();
                cp.KeyContainerName = ContainerName;
                cp.Flags = CspProviderFlags.UseMachineKeyStore;

                RSACryptoServiceProvider RSA = new RSACryptoServiceProvider(cp);
                RSA.ImportParameters(RSA.ExportParameters(false));

                // v1.5 padding is random, so the same input gives different base64 on each call.
                // Compare decrypted text, not ciphertext. A 128-byte result becomes 172 base64
                // characters.
                WaveLicenseWrapper.LogEvent("in RSAEncrypt(), new RSACryptoServiceProvider created.");
                
                // False = OAEP off, encryption is with PKCS V1.5
                byte[] encryptedBytes = RSA.Encrypt(bytesToEncrypt, false);


                // Convert encryptedBytes to base64 so that is can be stored in ConfigFile
                ret_Data = System.Convert.ToBase64String(encryptedBytes);
            }
            catch (CryptographicException e)
            {
                WaveLicenseWrapper.LogEvent("in RSAEncrypt(), e.Message = " + e.Message);
            }

            WaveLicenseWrapper.LogEvent("in RSAEncrypt(), exit...");
            // Returns "" when encryption fails.
            return ret_Data;
        }


        //**********************
        //* RSADecrypt
        //* private key is loaded from key containter
        //* KeyContainer, WaveLicenseKeyContainer
        //**********************
        public static string RSADecrypt(string string2Decrypt)
        {
            WaveLicenseWrapper.LogEvent("in RSADecrypt(), enter...");
            
            string ret_Data = "";

            try
            {
                // Input that is not base64 throws FormatException, which is not caught here.
                UnicodeEncoding uniEncoding = new UnicodeEncoding();

                // The configFile contains base64, convert back to encrypted Bytes
                byte[] bytesToDecrypt = System.Convert.FromBase64String(string2Decrypt);

                // Decrypt the data in encryptedBytes and set the result in decryptedBytes.
                CspParameters cp = new CspParameters();
                cp.KeyContainerName = ContainerName;
                cp.Flags = CspProviderFlags.UseMachineKeyStore;

                RSACryptoServiceProvider RSA = new RSACryptoServiceProvider(cp);
                // Exporting the private half throws CryptographicException when the key is not
                // exportable. That, a wrong key or bad padding all end in "".
                RSA.ImportParameters(RSA.ExportParameters(true));
                
                // False = OAEP off, encryption is with PKCS V1.5
                byte[] decryptedBytes = RSA.Decrypt(bytesToDecrypt, false);

                ret_Data = uniEncoding.GetString(decryptedBytes);
            }
            catch (CryptographicException e)
            {
                WaveLicenseWrapper.LogEvent("in RSADecrypt(), e.Message = " + e.Message);
            }

            WaveLicenseWrapper.LogEvent("in RSADecrypt(), exit...");
            return ret_Data;
        }


    }
}
