/*
 * Holds one camera channel's settings in public fields that other classes read and write directly.
 * The constructor sets every int to -1, every string to empty and every bool to false.
 */
using System;
using VideoOS.Platform;

namespace JalroVan.Control
{
    public class DorderixChannel
    {
        public FQID m_FQID;
        public String m_szName;
        public int m_iChannel;
        public bool m_bAbility;
        public bool m_bStatus;
        public int m_iServerPort;
        public int m_iRtspport;
        public String m_szStatus;

        public DorderixChannel()
        {
            m_szName = "";
            m_iChannel = -1;
            m_bStatus = false;
            m_iRtspport = -1;
            m_iServerPort = -1;
            m_szStatus = "";
            m_bAbility = false;
        }
    }
}
