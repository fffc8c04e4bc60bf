/*
 * Internal contract exposing a read-only IntPtr handle for the owning application.
 */
using System;

namespace BradeLia.Common.Interfaces
{
    interface IMSuitePluginApp
    {
        IntPtr OwnerApplicationHandle { get; }
    }
}
