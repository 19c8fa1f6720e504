// Replacement for OpenPop.NET that hands on to MailKit: the error of a refused login.
using System;

namespace OpenPop.Pop3.Exceptions
{
    public class InvalidLoginException : Exception
    {
        public InvalidLoginException(Exception innerException) : base("Server did not accept user credentials", innerException)
        {
        }
    }
}
