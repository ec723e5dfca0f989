/*
 * Carries the outcome of a completed debugger command: an error value, optional result data and a
 * caller-supplied tag that identifies the request. The single-parameter subclass fixes the data
 * type to object and always passes null data, for commands that return only success or failure.
 */
using System;
using NorleNo.Common.Base;

//******************************************************************************/
// CyCompletedCommandStatus
//******************************************************************************/
namespace NorleNo.Common.Debugger
{
    public class CyCompletedCommandStatus<Tdata, Ttag>
    {
        private CyErr m_error = CyErr.Ok;
        private Tdata m_data = default(Tdata);
        private Ttag  m_tag = default(Ttag);

        public CyCompletedCommandStatus(Ttag tag) : this(tag, CyErr.Ok, default(Tdata))
        {
        }

        public CyCompletedCommandStatus(Ttag tag, CyErr err) : this(tag, err, default(Tdata))
        {
        }

        public CyCompletedCommandStatus(Ttag tag, Tdata data) : this(tag, CyErr.Ok, data)
        {
        }

        /// <summary>
        /// Every other constructor chains here, with CyErr.Ok and default(Tdata) filling the values
        /// it omits.
        /// </summary>
        public CyCompletedCommandStatus(Ttag tag, CyErr err, Tdata data)
        {
            m_tag = tag;
            m_error = err;
            m_data = data;
        }

        public bool IsOK
        {
            get { return m_error.IsOk; }
        }

        public bool IsNotOK
        {
            get { return m_error.IsNotOk; }
        }
        
        public CyErr Error
        {
            get { return m_error; }
        }

        public bool HasData
        {
            // For a value-type Tdata, the value is never null, so this returns true even when no
            // data was passed.
            get { return m_data != null; }
        }
        
        public Tdata Data
        {
            get { return m_data; }
        }

        public Ttag Tag
        {
            get { return m_tag; }
        }
    }

    /// <summary>
    /// Its two constructors always set data to null, so HasData is false for every instance.
    /// </summary>
    public class CyCompletedCommandStatus<Ttag> : CyCompletedCommandStatus<Object, Ttag>
    {
        public CyCompletedCommandStatus(Ttag tag) : base(tag, CyErr.Ok, null)
        {
        }

        public CyCompletedCommandStatus(Ttag tag, CyErr err) : base(tag, err, null)
        {
        }
    }
}
