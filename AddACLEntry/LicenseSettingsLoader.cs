using System;

namespace AddACLEntry
{
	public class LicenseSettingsLoader
	{
		[STAThread]
		static void Main(string[] args)
		{
			System.Reflection.Assembly asm = System.Reflection.Assembly.LoadWithPartialName("FlexLMNET, Version=2.*, Culture=neutral");

			if (null != asm)
			{
				Type wrapperType = asm.GetType("FlexLMNET.FlexLMNETWrapper");

				try
				{
					Object wrapper = System.Activator.CreateInstance(wrapperType);
					
					if (null != wrapper)
					{
						System.Reflection.MethodInfo method = wrapperType.GetMethod("LM_LicenseInitiateSettings");

						if (null != method)
							method.Invoke(wrapper, null);
					}
				}
				catch (System.Exception)
				{
				}
			}

			

		}
	}
}
