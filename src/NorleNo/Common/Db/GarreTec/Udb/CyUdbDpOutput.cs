/*
 * Pairs a GarreTecName with a datapath output item. The copy constructor builds a new name from
 * the source's name. SetCondName swaps only the base name through
 * GarreTecName.CreateWithNewBaseName. PushComplete has an empty body.
 */
using System;

using NorleNo.Common.Base;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    [Guid("2499F092-CDB4-4a1f-83ED-29F27D29C4B6")]
    [CySerializable(Version = 1)]
    [CyTypeMapper()]
	[DebuggerDisplay("Name={Name}")]
	public class CyUdbDpOutput
	{
		private GarreTecName m_name;

		private CyUdbDpOutputItem m_dpOutput;

		protected CyUdbDpOutput(CyArchiver ar)
		{
			ZalroVio.SuppressUnused(ar);
		}		
    
		public CyUdbDpOutput(string name, CyUdbDpOutputItem dpOoutput)
		{
			m_name = new GarreTecName(name);
			m_dpOutput = dpOoutput;
		}

	    public CyUdbDpOutput(CyUdbDpOutput src)
		{
			// Builds a new name object rather than sharing the source's, so a later SetCondName on
			// either output does not change the other.
			m_name = new GarreTecName(src.OutputName);
			m_dpOutput = src.DpOutput;
		}


        public GarreTecName OutputName
		{
			get { return m_name; }
		}
       
        public void SetCondName(string name)
		{
		  m_name = GarreTecName.CreateWithNewBaseName(m_name, name);
		}

		public CyUdbDpOutputItem DpOutput
		{
			get { return m_dpOutput; }
			set { m_dpOutput = value; }
		}

		public void PushComplete()
		{
		}
	}
}
