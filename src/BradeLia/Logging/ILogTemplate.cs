/*
 * Defines a logger: Initialize takes an add-in sub path and an application year, the other methods
 * write debug, trace, info or error entries, and ShutDown ends it.
 */
using System;
using System.Diagnostics;

namespace BradeLia.Logging
{
    public interface ILogTemplate
    {
        void Initialize(string addinSubPath, string applicationYear);

        void Debug(string message);
        void Trace(string message);
        void Info(string message);
        /// <summary>
        /// settings defaults to null when omitted.
        /// </summary>
        void Info(string message, bool postDetails, string settings = null);
        void Error(Exception exception, string message);
        void Error(Exception exception);
        void Error(string message);
        void Error(string message, StackTrace stackTrace);
        void ShutDown();
    }
}
