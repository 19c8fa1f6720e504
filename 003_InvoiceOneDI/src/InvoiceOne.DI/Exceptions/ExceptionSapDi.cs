/*
 * Exception that carries a numeric error code with its message; the code is set in the constructor
 * and read-only afterwards.
 */
using System;

namespace InvoiceOne.DI.Exceptions
{
    public class ExceptionSapDi : Exception
    {
        public ExceptionSapDi(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
        public int ErrorCode { get; private set; }
    }
}
