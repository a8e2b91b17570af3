// Stand-in for the Unity engine: UnityException and MissingReferenceException, the exceptions the
// engine throws.
using System;

namespace UnityEngine
{
    public class UnityException : SystemException
    {
        public UnityException() : base("A Unity Runtime error occurred!")
        {
        }

        public UnityException(string message) : base(message)
        {
        }

        public UnityException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class MissingReferenceException : SystemException
    {
        /// <summary>
        /// With no message this gives SystemException's default text, unlike Unity, which uses the
        /// same default text as UnityException.
        /// </summary>
        public MissingReferenceException()
        {
        }

        public MissingReferenceException(string message) : base(message)
        {
        }
    }
}
