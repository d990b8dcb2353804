using System;
using System.Reflection;
using System.Runtime.InteropServices; // Import the namespace

namespace AddACLEntry
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            Assembly dllAssembly = Assembly.LoadWithPartialName("sw_licensing_1, Culture=neutral");
            if(dllAssembly != null)
            {                         
                RegistrationServices regAssembly = new RegistrationServices();
                bool retValue = regAssembly.RegisterAssembly(dllAssembly, AssemblyRegistrationFlags.SetCodeBase);
                object dllObject;

                // get the type of what we want to activate
                Type wrapperType = dllAssembly.GetType("WAVE_LICENSING.WaveLicenseWrapper");
                
                try
                {
                    //We create an instance of the DLL object
                    dllObject = Activator.CreateInstance(wrapperType);
                    if (dllObject == null)
                    {
                        return;
                    }
                    
                    //invoking the method from the DLL
                    MethodInfo methodInfo_target = wrapperType.GetMethod("WL_LicenseInitiateSettings");
                    if( methodInfo_target != null)
                    {
                        methodInfo_target.Invoke(dllObject, null);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
