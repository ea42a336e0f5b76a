/*
 * Declares the COM interop delegate for the web browser control's NavigateError event.
 */
using System.Runtime.InteropServices;

namespace SHDocVw
{
    /// <summary>
    /// URL, Frame and StatusCode arrive boxed as VARIANTs; Cancel is marshalled both ways, so a
    /// handler can set it.
    /// </summary>
    [TypeIdentifier("eab22ac0-30c1-11cf-a7eb-0000c05bae0b", "SHDocVw.DWebBrowserEvents2_NavigateErrorEventHandler")]
    public delegate void DWebBrowserEvents2_NavigateErrorEventHandler(
        [In][MarshalAs(UnmanagedType.IDispatch)] object pDisp,
        [In][Out][MarshalAs(UnmanagedType.Struct)] ref object URL,
        [In][Out][MarshalAs(UnmanagedType.Struct)] ref object Frame,
        [In][Out][MarshalAs(UnmanagedType.Struct)] ref object StatusCode, 
        [In][Out] ref bool Cancel);

}
