/*
 * Holds an X and Y integer position as two public fields.
 */
namespace JalroVan.Control
{
    public class ClPosition
    {
        public int m_iX;
        public int m_iY;
    }
}
