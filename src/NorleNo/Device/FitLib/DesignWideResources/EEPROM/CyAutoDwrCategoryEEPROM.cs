/*
 * Exposes the EEPROM image of one memory model to automation callers as reads and writes addressed
 * in device address space. Each member reaches the model through a weak reference. It converts
 * absolute addresses to offsets from EepromBaseAddress, checks them against NumAddresses, and
 * reads or rewrites the whole stored image through GetStoredData and SetEepromData. The shorter
 * GetData and SetData overloads fill in the base address or the remaining length and forward to
 * the fuller ones. The data entry size and format are read from and written to application
 * settings rather than the model.
 */
#region Using Directives

using System;

using NorleNo.JalneMex;
using NorleNo.Common.Base;

using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;

#endregion

namespace NorleNo.Device.FitLib.DesignWideResources.EEPROM
{
    internal class CyAutoDwrCategoryEEPROM : CyAutoFwkBase, ICyAutoDwrCategoryEEPROM
    {
        /// <summary>
        /// Held weakly so this automation object does not keep the model alive; every member
        /// reaches it through GetModel.
        /// </summary>
        private readonly WeakReference m_model;

        internal CyAutoDwrCategoryEEPROM(WellaTo fwk, CyEepromModel model)
            : base(fwk)
        {
            m_model = new WeakReference(model);
        }

        CyEepromModel GetModel()
        {
            // Strong hands back the model while it is still reachable; the message covers the case
            // where it has already been collected.
            return base.Strong<CyEepromModel>(m_model, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }


        #region ICyAutoDwrCategoryEEPROM Members

        UInt32 ICyAutoDwrCategoryEEPROM.EepromBaseAddress
        {
            get { return SafeCallCustom(()=>GetModel().EepromBaseAddress); }
        }

        UInt32 ICyAutoDwrCategoryEEPROM.NumAddresses
        {
            get { return SafeCallCustom(()=>GetModel().NumAddresses); }
        }

        CyAutoErr ICyAutoDwrCategoryEEPROM.GetData(out Byte[] data)
        {
            // Reads the whole memory: NumAddresses bytes from the base address.
            return ((ICyAutoDwrCategoryEEPROM)this).GetData(GetModel().EepromBaseAddress, GetModel().NumAddresses, out data);
        }

        CyAutoErr ICyAutoDwrCategoryEEPROM.GetData(UInt32 startAddress, out byte[] data)
        {
            // The count runs from the start to the end of the memory.
            CyEepromModel model = GetModel();
            // Worked example: base 0x100, NumAddresses 0x800 and start 0x300 give relStart 0x200
            // and count 0x600.
            UInt32 relStart = startAddress - model.EepromBaseAddress;
            // A start at or past the end of the memory gives a count of zero.
            UInt32 count = relStart < model.NumAddresses ? model.NumAddresses - relStart : 0;
            return ((ICyAutoDwrCategoryEEPROM)this).GetData(startAddress, count, out data);
        }

        CyAutoErr ICyAutoDwrCategoryEEPROM.GetData(UInt32 startAddress, UInt32 numBytes, out byte[] data)
        {
            // Allocated before the call so data is assigned a zero-filled array of numBytes even
            // when the range check fails.
            Byte[] myData = new byte[numBytes];
            CyAutoErr err = SafeCall(() =>
                                     {
                                         CyEepromModel model = GetModel();
                                         UInt32 relStart = startAddress - model.EepromBaseAddress;

                                         // relStart is an offset into the stored image, and the
                                         // request must end at or before NumAddresses; for
                                         // example, offset 0x7F0 with 16 bytes ends exactly at
                                         // 0x800 and passes.
                                         if (relStart + numBytes > model.NumAddresses)
                                         {
                                             return new CyAutoErr("Requesting data outside of EEPROM address space.");
                                         }

                                         // Loads the whole stored image and copies out only the
                                         // requested slice.
                                         CyEepromModel.SavedEepromData storedData = model.GetStoredData();
                                         Array.Copy(storedData.Data, relStart, myData, 0, numBytes);

                                         return CyAutoErr.OK;
                                     });
            data = myData;
            return err;
        }

        CyAutoErr ICyAutoDwrCategoryEEPROM.SetData(byte[] data)
        {
            return SafeCall(() =>
                            {
                                // Writes the array starting at the first EEPROM address.
                                return ((ICyAutoDwrCategoryEEPROM)this).SetData(GetModel().EepromBaseAddress, data);
                            });
        }

        CyAutoErr ICyAutoDwrCategoryEEPROM.SetData(UInt32 startAddress, byte[] data)
        {
            return SafeCall(()=>
                            {
                                CyEepromModel model = GetModel();
                                // The full image is loaded, patched in place and written back
                                // whole.
                                CyEepromModel.SavedEepromData storedData = model.GetStoredData();

                                UInt32 relStart = startAddress - model.EepromBaseAddress;

                                if (relStart + data.Length > model.NumAddresses)
                                {
                                    return new CyAutoErr("Requesting data outside of EEPROM address space.");
                                }

                                Array.Copy(data, 0, storedData.Data, relStart, data.Length);
                                // Nothing reaches storage until this call; the copy above only
                                // changes the local image.
                                model.SetEepromData(storedData);

                                return CyAutoErr.OK;
                            });
        }

        bool ICyAutoDwrCategoryEEPROM.IncludeInHexFile
        {
            get
            {
                return SafeCallCustom(()=>GetModel().GetStoredData().InHexFile);
            }
            set
            {
                // The setter discards the value SafeCallCustom returns.
                SafeCallCustom(() =>
                               {
                                   CyEepromModel model = GetModel();
                                   // Stores the flag; the model reads the bytes and writes them
                                   // back along with it.
                                   model.SetEepromData(value);
                                   return 42;
                               });
            }
        }

        CyAutoErr ICyAutoDwrCategoryEEPROM.ImportFromCsvFile(String csvFile)
        {
            return SafeCall(()=>                    
                            {
                                CyErr err = GetModel().ImportFromFile(csvFile);
                                // Converts the model's CyErr into the automation error type.
                                return CyAutoHost.CreateAutoErr(err);
                            });
        }
        CyAutoErr ICyAutoDwrCategoryEEPROM.ExportToCsvFile(String csvFile)
        {
            return SafeCall(()=>                    
                            {
                                CyErr err = GetModel().ExportToFile(csvFile);
                                return CyAutoHost.CreateAutoErr(err);
                            });
        }


        CyAutoDbgMemoryDataView ICyAutoDwrCategoryEEPROM.DataEntrySize
        {
            get
            {
                // The value comes from application settings, not from the model.
                return SafeCallCustom(() =>
                                      CyApp.AquireSettings<CyDWRSettings>().EEPROMDataEntrySize);
            }
            set
            {
                SafeCall(() =>
                         {
                             // The setter discards the result of SafeCall.
                             CyApp.AquireSettings<CyDWRSettings>().EEPROMDataEntrySize = value;
                             return CyAutoErr.Ok;
                         });
            }
        }

        CyAutoDbgMemoryDataStyle ICyAutoDwrCategoryEEPROM.DataEntryFormat
        {
            get
            {
                return
                    SafeCallCustom(
                        () => CyApp.AquireSettings<CyDWRSettings>().EEPROMDataEntryFormat);
            }
            set
            {
                SafeCall(
                    () =>
                    {
                        // Like the entry size, this is written to application settings rather than
                        // the model.
                        CyApp.AquireSettings<CyDWRSettings>().EEPROMDataEntryFormat = value;
                        return CyAutoErr.Ok;
                    });
            }
        }


        #endregion

    }
}
