/*
 * Generic singleton base class: because instance is static inside Manager<T>, each subclass T gets
 * its own singleton along with its own initialized, error and callback state. Subclasses are
 * expected to fill instance from their own Instance getters.
 */
using System;

namespace CyroNix
{
    public abstract class Manager<T> where T : Manager<T>
    {
        protected Manager()
        {
        }

        protected static T instance;
        protected Action<ApplicationErrorCode> managerCallback;
        protected bool initialized;
        protected bool isError;
        protected ApplicationErrorCode errorCode;

        public static bool Initialized
        {
            get
            {
                if (instance == null)
                {
                    return false;
                }
                else
                {
                    return instance.initialized;
                }
            }
        }

        /// <summary>
        /// Reads instance directly, unlike Initialized, so call it only after the subclass's
        /// Instance has been created.
        /// </summary>
        public static bool IsError
        {
            get
            {
                return instance.isError;
            }
        }

        public static ApplicationErrorCode ErrorCode
        {
            get
            {
                return instance.errorCode;
            }
        }
    }
}
