/*
 * Exception carrying only a message, thrown to cancel a running command.
 */
using System;

namespace SydeNor.Common.UI
{
    public class AbortCommandException : Exception
    {
        public AbortCommandException(string message) : base(message) { }
    }
}
