using System;

namespace LicenseErrors
{
    public class LicenseException : Exception
    {
        public LicenseException(int code, string message)
            : base(message)
        {
            ErrorCode = code;
        }

        /// <summary>
        /// The error number, one of the validator's error constants (1001-1009, 2000).
        /// </summary>
        public int ErrorCode { get; }
    }
}
