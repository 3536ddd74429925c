/*
 * Carries a failing CA call's error code and load type, with TeldafenMessage built from the
 * caller's text, a line break, the text CAAPI.GetErrorMessage gives for the code, and the code in
 * hex.
 */
using System;

namespace Browser.CA.ShangHai
{
    public class CAException : Exception
    {
        public uint ErrorCode;

        public string TeldafenMessage;

        public CALoadType Type;

        /// <summary>
        /// The code that means a wrong password depends on Type: IA keys report one value, every
        /// other load type another.
        /// </summary>
        public bool PasswordError
        {
            get
            {
                if (Type == CALoadType.IA)
                {
                    return ErrorCode == 168;
                }
                return ErrorCode == 2181300227;
            }
        }

        public CAException(string message, uint errorCode, CALoadType loadType)
        {
            TeldafenMessage = message + "\r\n" + CAAPI.GetErrorMessage(errorCode) + "(0x" + errorCode.ToString("x") + ")";
            ErrorCode = errorCode;
            Type = loadType;
        }

        public CAException(string message, int errorCode, CALoadType loadType)
            : this(message, (uint)errorCode, loadType)
        {

        }

        public CAException(string message, CAAPI.CAErr errorCode, CALoadType loadType)
            : this(message, (uint)errorCode, loadType)
        {

        }
    }
}
