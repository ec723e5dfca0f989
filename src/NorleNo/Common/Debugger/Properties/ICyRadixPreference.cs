/*
 * Exposes a settable default radix with a read-only name, and raises PropertyChanged so listeners
 * can follow changes.
 */
using System.ComponentModel;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger.Properties {
    public interface ICyRadixPreference {
        string DefaultRadixName { get; }
        CyAutoDbgRadix DefaultRadix { get; set; }

        event PropertyChangedEventHandler PropertyChanged;
    }
}
