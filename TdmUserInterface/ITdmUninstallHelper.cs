/*
 * COM-visible interface with a fixed GUID for checking uninstall readiness and requesting a
 * preboot update, with a silent flag.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using TdmUtilC;
using TdmUtil;
using System.Windows.Forms;

namespace TdmUserInterface
{
    [Guid("4394E4B9-D64A-45cc-B567-0233F35900BB")]
    [ComVisible(true)]
    public interface ITdmUninstallHelper
    {
        bool IsTdmReadyToUninstall();
        bool PrebootUpdate(bool silent);
    }
}
