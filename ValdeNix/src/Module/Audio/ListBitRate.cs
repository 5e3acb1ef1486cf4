/*
 * Pairs one sampling rate string with its list of bit rate strings.
 */
using System.Collections.Generic;

namespace ValdeNix.Module.Audio
{
    public class ListBitRate
    {
        public string m_stSimplingRate;
        public List<string> m_lstBitRate;
    }
}
