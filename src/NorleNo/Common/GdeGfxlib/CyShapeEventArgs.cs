/*
 * Event data carrying the one shape an event concerns, set at construction and read-only
 * afterwards.
 */
namespace NorleNo.Common.GdeGfxlib
{
    public class CyShapeEventArgs : System.EventArgs
    {
	    private CyShape m_shape;

        public CyShape Shape
	    {
		    get {return m_shape;}
	    }
        
	    public CyShapeEventArgs(CyShape shape)
	    {
		    m_shape = shape;
	    }
    }
}
