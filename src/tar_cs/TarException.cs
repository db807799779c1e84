/*
 * Exception type for tar archive errors, carrying only a message.
 */
using System;

namespace tar_cs
{
    public class TarException : Exception
    {
        public TarException(string message) : base(message)
        {

        }
    }
}
