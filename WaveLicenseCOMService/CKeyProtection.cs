/*
 * Protects a string with Windows DPAPI at machine scope and reverses it, using the local
 * Administrator account's domain SID bytes as extra entropy, so the data opens only on the same
 * machine. Protect encodes the string as UTF-16, protects the bytes and returns Base64; Unprotect
 * runs the same steps backwards. Both log a CryptographicException and return an empty string.
 */
using System;
using System.Text;
using System.Security.Cryptography;

using System.Security.Principal;

namespace WaveLicenseCOMService
{
    class CKeyProtection
    {
        //**********************
        //* Protect(string ToProtectString)
        //*
        //**********************
        static public string Protect(string ToProtectString)
        {
            WaveLicenseWrapper.LogEvent("in Protect(), enter...");

            string ret_Data = "";

            try
            {
                // The SDDL alias LA names the local Administrator account, and its
                // AccountDomainSid is the machine part that becomes the entropy.
                SecurityIdentifier localSi = new SecurityIdentifier("LA");

                int bytesLength = localSi.BinaryLength;

                // The buffer is sized for the full account SID, which is longer than the domain
                // SID written into it, so it ends in zero bytes. Those bytes are part of the
                // entropy, so Unprotect must build the buffer the same way or decryption fails.
                byte[] sidBinaryForm = new Byte[bytesLength];

                localSi.AccountDomainSid.GetBinaryForm(sidBinaryForm, 0);

                UnicodeEncoding encoding = new UnicodeEncoding();

                byte[] bytesToProtect = encoding.GetBytes(ToProtectString);

                byte[] ProtectedData = System.Security.Cryptography.ProtectedData.Protect(bytesToProtect, sidBinaryForm, DataProtectionScope.LocalMachine);


                ret_Data = System.Convert.ToBase64String(ProtectedData);
            }
            catch (CryptographicException e)
            {
                WaveLicenseWrapper.LogEvent("in Protect(), exception is " + e.Message);
            }
            WaveLicenseWrapper.LogEvent("in Protect(), exit...");

            return ret_Data;
        }



        //**********************
        //* Unprotect(string)
        //*
        //**********************
        static public string Unprotect(string aBase64String)
        {
            WaveLicenseWrapper.LogEvent("in Unprotect(), enter...");

            string ret_String = "";
            try
            {
                SecurityIdentifier localSi = new SecurityIdentifier("LA");

                int bytesLength = localSi.BinaryLength;

                byte[] sidBinaryForm = new Byte[bytesLength];

                localSi.AccountDomainSid.GetBinaryForm(sidBinaryForm, 0);

                // Text that is not valid Base64 throws FormatException, which the catch below does
                // not handle, so it reaches the caller.
                byte[] base64String = Convert.FromBase64String(aBase64String);

                // Data protected on another machine or altered fails here with
                // CryptographicException, so the method returns an empty string.
                byte[] Decrypted = System.Security.Cryptography.ProtectedData.Unprotect(base64String, sidBinaryForm, DataProtectionScope.LocalMachine);

                UnicodeEncoding encoding = new UnicodeEncoding();
                ret_String = encoding.GetString(Decrypted);
            }
            catch (CryptographicException e)
            {
                WaveLicenseWrapper.LogEvent("in Unprotect(), exception is " + e.Message);            
            }
            WaveLicenseWrapper.LogEvent("in Unprotect(), exit...");

            return ret_String;
        }



    }
}
