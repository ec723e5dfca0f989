/*
 * Represents a location as an offset inside an address space, and converts it to and from flat
 * debugger-backend or hardware addresses using each space's base address and size. Equality and
 * hashing use only the space and the offset, and ignore Details.
 */
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger
{
	public class ZalroVioAddress
	{
		public readonly CyAddressSpace AddressSpace;
		public readonly uint Offset;
		public readonly string Details;

		public ZalroVioAddress(CyAddressSpace space, uint addr) : this(space, addr, string.Empty) { }

		public ZalroVioAddress(CyAddressSpace space, uint addr, string details)
		{
			AddressSpace = space;
			Offset = addr;
			Details = details;
		}

		public static ZalroVioAddress FromBackendAddress(IEnumerable<CyAddressSpace> addressSpaces, uint backendAddress, out CyErr err)
		{
			foreach (CyAddressSpace space in addressSpaces)
			{
				// The range check is half-open. With DebuggerAddress 0x1000 and Size 0x100,
				// address 0x10FF gives offset 0xFF, while 0x1100 matches nothing. If ranges
				// overlap, the first matching space wins.
				if (space.DebuggerAddress <= backendAddress && space.DebuggerAddress + space.Size > backendAddress)
				{
					err = CyErr.Ok;
					return new ZalroVioAddress(space, (uint)(backendAddress - space.DebuggerAddress));
				}
			}

			// When no space contains the address, the error carries the address and the method
			// returns null.
			err = new CyErr(brinovexerror.ErrorAddrConvertFromBe, backendAddress);
			return null;
		}

		public static ZalroVioAddress FromHardwareAddress(IEnumerable<CyAddressSpace> addressSpaces, uint hardwareAddress, out CyErr err)
		{
			foreach (CyAddressSpace space in addressSpaces)
			{
				// Uses the same half-open check as FromBackendAddress, but against the hardware
				// base of each space.
				if (space.HardwareAddress <= hardwareAddress && space.HardwareAddress + space.Size > hardwareAddress)
				{
					err = CyErr.Ok;
					return new ZalroVioAddress(space, (uint)(hardwareAddress - space.HardwareAddress));
				}
			}

			err = new CyErr(brinovexerror.ErrorAddrConvertFromHw, hardwareAddress);
			return null;
		}

		public uint BackendAddress
		{
			// This reverses FromBackendAddress by adding the offset back to the space's debugger
			// base.
			get { return (uint)(AddressSpace.DebuggerAddress + Offset); }
		}

		public uint HardwareAddress
		{
			get { return (uint)(AddressSpace.HardwareAddress + Offset); }
		}

		public override bool Equals(object obj)
		{
			ZalroVioAddress other = obj as ZalroVioAddress;
			// The exact type must match, so an instance of a subclass never equals an instance of
			// this class.
			if (other == null || other.GetType() != GetType()) return false;

			return AddressSpace.Equals(other.AddressSpace) && Offset == other.Offset;
		}

		public override int GetHashCode()
		{
			// Details is left out of the hash, which keeps the hash consistent with Equals.
			return AddressSpace.GetHashCode() ^ (int)Offset;
		}

		public override string ToString()
		{
			return string.Format("0x{0:X8} ({1})", Offset, AddressSpace.Name);
		}

		public string ToString(string format)
		{
			// Only "D" adds Details; any other format string, null included, gives the plain form.
			if (format != "D") return ToString();

			return string.Format("0x{0:X8} ({1}) {2}", Offset, AddressSpace.Name, Details);
		}
	}
}
