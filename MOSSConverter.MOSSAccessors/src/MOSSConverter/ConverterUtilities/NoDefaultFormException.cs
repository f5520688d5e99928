/*
 * Exception with no members of its own; its three constructors pass an optional message and inner
 * exception straight to System.Exception.
 */
using System;

namespace MOSSConverter.ConverterUtilities
{
    public class NoDefaultFormException : System.Exception
	{
        public NoDefaultFormException()
        {
        }
        public NoDefaultFormException(string strMsg)
            : base(strMsg)
        {
        }
        public NoDefaultFormException(string strMsg, System.Exception innerException)
            : base(strMsg, innerException)
        {
        }
	}
}
