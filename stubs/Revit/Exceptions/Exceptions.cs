// Stand-in for the host's API (Revit): the exceptions the host throws.
using System;

namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : System.ApplicationException
    {
        public ApplicationException() { }
        public ApplicationException(string message) : base(message) { }
        public ApplicationException(string message, Exception inner) : base(message, inner) { }
    }
    public class InvalidOperationException : ApplicationException { public InvalidOperationException() { } public InvalidOperationException(string m) : base(m) { } public InvalidOperationException(string m, Exception i) : base(m, i) { } }
    public class OperationCanceledException : ApplicationException { public OperationCanceledException() { } public OperationCanceledException(string m) : base(m) { } public OperationCanceledException(string m, Exception i) : base(m, i) { } }
    /// <summary>
    /// ParamName is always empty in this stub, whereas Revit's gives the name of the argument at
    /// fault.
    /// </summary>
    public class ArgumentException : ApplicationException { public ArgumentException() { } public ArgumentException(string m) : base(m) { } public ArgumentException(string m, Exception i) : base(m, i) { } public string ParamName => ""; }
    public class ArgumentNullException : ArgumentException { public ArgumentNullException() { } public ArgumentNullException(string m) : base(m) { } }
    public class ArgumentOutOfRangeException : ArgumentException { public ArgumentOutOfRangeException() { } public ArgumentOutOfRangeException(string m) : base(m) { } }
    public class ArgumentsInconsistentException : ArgumentException { public ArgumentsInconsistentException() { } public ArgumentsInconsistentException(string m) : base(m) { } }
    public class InvalidObjectException : InvalidOperationException { public InvalidObjectException() { } public InvalidObjectException(string m) : base(m) { } }
    public class ModificationOutsideTransactionException : InvalidOperationException { public ModificationOutsideTransactionException() { } public ModificationOutsideTransactionException(string m) : base(m) { } }
    public class ModificationForbiddenException : InvalidOperationException { public ModificationForbiddenException() { } public ModificationForbiddenException(string m) : base(m) { } }
    public class FileNotFoundException : ArgumentException { public FileNotFoundException() { } public FileNotFoundException(string m) : base(m) { } }
    public class InternalException : ApplicationException { public InternalException() { } public InternalException(string m) : base(m) { } }
}
