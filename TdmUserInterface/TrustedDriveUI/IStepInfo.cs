/*
 * Dual COM interface with fixed DispIds, so vtable and IDispatch callers both reach the same three
 * step queries.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace TrustedDriveUI
{
    [ComVisible(true)]
    [Guid("8458DC61-72A0-42F3-9C94-AD4812692887")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IStepInfo
    {
        [Description("method GetStepStatus")]
        [DispId(1)]
        int GetStepStatus();

        [DispId(2)]
        [Description("method GetStepStatusXmlString")]
        string GetStepStatusXmlString();

        /// <summary>
        /// pSystemState is passed by reference as object, which COM marshals as a VARIANT.
        /// </summary>
        [DispId(3)]
        [Description("method IsStepToBeHidden")]
        int IsStepToBeHidden(ref object pSystemState);
    }

}
