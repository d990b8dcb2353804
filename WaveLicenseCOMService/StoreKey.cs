using System;


using System.Security.Cryptography;

namespace WaveLicenseCOMService
{
    /// <summary>
    /// Console helpers over a named key container in the current user's store, not the machine
    /// store that CRSACSPClass encrypts with.
    /// </summary>
    class StoreKey
    {

        /// <summary>
        /// Opening a container that does not exist creates a new key pair and keeps it there.
        /// ToXmlString(true) prints the private parameters too.
        /// </summary>
        public void GenKey_SaveInContainer(string ContainerName)
        {
            // Create the CspParameters object and set the key container 
            // name used to store the RSA key pair.
            CspParameters cp = new CspParameters();
            cp.KeyContainerName = ContainerName;

            // Create a new instance of RSACryptoServiceProvider that accesses
            // the key container.
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(cp);

            // Display the key information to the console.
            Console.WriteLine("Key added to container: \n  {0}", rsa.ToXmlString(true));

        }

        /// <summary>
        /// If the container is missing, this creates a new key instead of failing.
        /// </summary>
        public void GetKeyFromContainer(string ContainerName)
        {
            // Create the CspParameters object and set the key container 
            // name used to store the RSA key pair
            CspParameters cp = new CspParameters();
            cp.KeyContainerName = ContainerName;

            // Create a new instance of RSACryptoServiceProvider that accesses
            // the key container.
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(cp);

            // Display the key information to the console.
            Console.WriteLine("Key retrieved from container : \n {0}", rsa.ToXmlString(true));
        }

        /// <summary>
        /// PersistKeyInCsp must be set to false before Clear; otherwise Clear only releases the
        /// handle and the key stays.
        /// </summary>
        public void DeleteKeyFromContainer(string ContainerName)
        {
            // Create the CspParameters object and set the key container
            // name used to store the RSA key pair
            CspParameters cp = new CspParameters();
            cp.KeyContainerName = ContainerName;

            // Create a new instance of RSACryptoServiceProvider that accesses
            // the key container.
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(cp);

            // Delete the key entry in the container.
            rsa.PersistKeyInCsp = false;

            // Call Clear to release Resources and delete the key from the container.
            rsa.Clear();
            Console.WriteLine("Key deleted.");

        }



    }
}
