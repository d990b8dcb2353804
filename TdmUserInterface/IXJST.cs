/*
 * COM-visible interface with a fixed GUID through which COM clients call the drive operations.
 * Drives are identified by serial number, and every method returns its result as a string.
 */
using System;
using System.Runtime.InteropServices;

namespace TdmUserInterface
{
    [ComVisible(true)]
    [Guid("0F00C1BC-B642-4F77-B69A-EC7C217FD912")]
    public interface IXJST
    {
        string getDrivesList();
        string getDriveLayout(string serial);
        string getDriveStatus(string serial);
        string manageDrive(string serial);
        string initializeDrive(string serial);
        string uninitializeDrive(string serial);
        string update(string serial);
        string currentUser();
        string refreshDrivesList();
        
        string unlock(string serial);
        string selectUnlock();        
        
    }
    
}
