/*
 * Internal contract giving a parameter a read-only name and Guid.
 */
using System;

namespace BradeLia.Data
{
    interface ISharedParameter
    {
        string Name { get; }
        Guid GUID { get; }
    }
}
