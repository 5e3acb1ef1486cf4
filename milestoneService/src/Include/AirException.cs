/*
 * Exception carrying a code, and optionally a message, in its own properties; the constructors
 * leave the base Exception message at its default.
 */
using System;

namespace milestoneService.Include
{
    class AirException : Exception
    {
        public string m_szCode { get; private set; }
        public string m_szMsg { get; private set; }
        public AirException(string szCode)
        {
            m_szCode = szCode;
        }

        public AirException(string szCode, string szMsg)
        {
            m_szCode = szCode;
            m_szMsg = szMsg;
        }
    }
}
