/*
 * Declares the enumerations that name the fixed value sets used when reading and writing the
 * description XML, plus small holder classes that each stand for one choice among several child
 * elements. Where the XML spelling cannot be a C# identifier, or differs from the member name, the
 * member carries a Description attribute with that text. The holders share one pattern: a static
 * Parse looks at the element name, calls the matching child parser and wraps the result, and
 * GenerateXml writes back only the child that is set, under a fixed element name. Several Parse
 * methods return null for element names they do not know, so callers must test the result before
 * use.
 */
using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.ComponentModel;

using ICSharpCode.SharpZipLib.Zip;

using NorleNo.Common.Base;

#pragma warning disable 1591

namespace NorleNo.Common.ProjMgmt.PDL
{
    public partial class ObnoVik
    {

        #region Properties

        /// <summary>
        /// Category of a file entry; the members take implicit values counting up from 0 in
        /// declaration order, so a default or zeroed field reads as doc, not as NONE.
        /// </summary>
        public enum FileCategoryType
        {
            doc,
            header,
            include,
            library,
            /// <summary>
            /// The lower-case spelling object is a C# keyword, so the member is named Object and
            /// the Description attribute keeps the lower-case text.
            /// </summary>
            [Description( "object" )]
            Object,
            source,
            sourceC,
            sourceCpp,
            sourceAsm,
            linkerScript,
            utility,
            image,
            other,
            /// <summary>
            /// No category: such a file is not written to a pack.
            /// </summary>
            NONE,
        }


        /// <summary>
        /// Attributes a file entry can carry; config has value 0 and is therefore what an unset
        /// field of this type holds.
        /// </summary>
        public enum FileAttributeType
        {
            config,
            copy,
            template,
            /// <summary>
            /// interface is a C# keyword as well, hence the capitalised member name with the
            /// lower-case text kept in the Description.
            /// </summary>
            [Description( "interface" )]
            Interface,
        }


        /// <summary>
        /// Device vendors with explicit numeric values; each Description has the form display name,
        /// colon, number, and the number equals the member's own value, e.g. "ARM:82" on ARM = 82.
        /// The members are not listed in numeric order, so code must go by value or description,
        /// never by position.
        /// </summary>
        public enum DeviceVendorEnum
        {
            /// <summary>
            /// UNDEFINED is 0, a value no vendor member uses, so a default-initialised field reads
            /// as no vendor rather than as a real one.
            /// </summary>
            UNDEFINED = 0,
            [Description( "ABOV Semiconductor:126" )]
            ABOV_Semiconductor = 126,
            [Description( "Actel:56" )]
            Actel = 56,
            [Description( "Altera:85" )]
            Altera = 85,
            [Description( "Altium:65" )]
            Altium = 65,
            [Description( "Ambiq Micro:120" )]
            Ambiq_Micro = 120,
            [Description( "Analog Devices:1" )]
            Analog_Devices = 1,
            [Description( "ARM:82" )]
            ARM = 82,
            [Description( "ARM CMSIS:109" )]
            ARM_CMSIS = 109,
            [Description( "Atmel:3" )]
            Atmel = 3,
            [Description( "CSR:118" )]
            CSR = 118,
            [Description( "Galdenia:19" )]
            Galdenia = 19,
            [Description( "Dialog Semiconductor:113" )]
            Dialog_Semiconductor = 113,
            [Description( "Dolphin:57" )]
            Dolphin = 57,
            [Description( "Domosys:26" )]
            Domosys = 26,
            [Description( "Elmos Semiconductor AG:138" )]
            Elmos_Semiconductor_AG = 138,
            [Description( "Ember:98" )]
            Ember = 98,
            [Description( "Energy Micro:97" )]
            Energy_Micro = 97,
            [Description( "EnOcean:91" )]
            EnOcean = 91,
            [Description( "Evatronix:64" )]
            Evatronix = 64,
            [Description( "Generic:5" )]
            Generic = 5,
            [Description( "GigaDevice:123" )]
            GigaDevice = 123,
            [Description( "Holtek:106" )]
            Holtek = 106,
            [Description( "Hynix Semiconductor:6" )]
            Hynix_Semiconductor = 6,
            [Description( "Hyundai:35" )]
            Hyundai = 35,
            [Description( "Infineon:7" )]
            Infineon = 7,
            [Description( "Kionix:127" )]
            Kionix = 127,
            [Description( "Lapis Semiconductor:10" )]
            Lapis_Semiconductor = 10,
            [Description( "Linear Technology:136" )]
            Linear_Technology = 136,
            [Description( "Luminary Micro:76" )]
            Luminary_Micro = 76,
            [Description( "Maxim:23" )]
            Maxim = 23,
            [Description( "MediaTek:129" )]
            MediaTek = 129,
            [Description( "MegaChips:128" )]
            MegaChips = 128,
            [Description( "Mentor Graphics Co.:24" )]
            Mentor_Graphics_Co = 24,
            [Description( "Micronas:30" )]
            Micronas = 30,
            [Description( "Microsemi:112" )]
            Microsemi = 112,
            [Description( "Milandr:99" )]
            Milandr = 99,
            [Description( "MindMotion:132" )]
            MindMotion = 132,
            [Description( "NetSilicon:67" )]
            NetSilicon = 67,
            [Description( "Nordic Semiconductor:54" )]
            Nordic_Semiconductor = 54,
            [Description( "Nuvoton:18" )]
            Nuvoton = 18,
            [Description( "NXP:11" )]
            NXP = 11,
            [Description( "OKI SEMICONDUCTOR CO.,LTD.:108" )]
            OKI_SEMICONDUCTOR_CO = 108,
            [Description( "Panasonic:131" )]
            Panasonic = 131,
            [Description( "Realtek Semiconductor:124" )]
            Realtek_Semiconductor = 124,
            [Description( "Redpine Signals:125" )]
            Redpine_Signals = 125,
            [Description( "Renesas:117" )]
            Renesas = 117,
            [Description( "ROHM:103" )]
            ROHM = 103,
            [Description( "Samsung:47" )]
            Samsung = 47,
            [Description( "Silicon Labs:21" )]
            Silicon_Labs = 21,
            [Description( "SONiX:110" )]
            SONiX = 110,
            [Description( "Spansion:100" )]
            Spansion = 100,
            [Description( "STMicroelectronics:13" )]
            STMicroelectronics = 13,
            [Description( "Sunrise Micro Devices:121" )]
            Sunrise_Micro_Devices = 121,
            /// <summary>
            /// TI and Texas_Instruments both have value 16, so they compare equal and a value cast
            /// from 16 cannot tell which name was meant; only the member names and Description
            /// texts differ.
            /// </summary>
            [Description( "TI:16" )]
            TI = 16,
            [Description( "Texas Instruments:16" )]
            Texas_Instruments = 16,
            [Description( "Toshiba:92" )]
            Toshiba = 92,
            [Description( "Triad Semiconductor:104" )]
            Triad_Semiconductor = 104,
            [Description( "Vorago:137" )]
            Vorago = 137,
            [Description( "WIZnet:122" )]
            WIZnet = 122,
            [Description( "Xinnova:135" )]
            Xinnova = 135,
            [Description( "Zilog:89" )]
            Zilog = 89,
            /// <summary>
            /// Freescale and Freescale_Semiconductor share value 78, so as values they are the same
            /// vendor.
            /// </summary>
            [Description( "Freescale:78" )]
            Freescale = 78,
            [Description( "Freescale Semiconductor:78" )]
            Freescale_Semiconductor = 78,
            /// <summary>
            /// Shares value 11 with NXP; only the member name and the Description text tell the two
            /// apart.
            /// </summary>
            [Description( "NXP (founded by Philips):11" )]
            NXP_founded_by_Philips = 11,
        }


        /// <summary>
        /// Processor cores; the members with a Description map to the dashed core name, e.g.
        /// CortexM0P to "Cortex-M0+", since '-' and '+' cannot appear in identifiers. SC000, SC300,
        /// ARMV8MBL, ARMV8MML and other carry no attribute. SC000 is value 0 and so the default.
        /// </summary>
        public enum DcoreEnum
        {
            SC000,
            SC300,
            [Description( "Cortex-M0" )]
            CortexM0,
            [Description( "Cortex-M0+" )]
            CortexM0P,
            [Description( "Cortex-M1" )]
            CortexM1,
            [Description( "Cortex-M23" )]
            CortexM23,
            [Description( "Cortex-M3" )]
            CortexM3,
            [Description( "Cortex-M33" )]
            CortexM33,
            [Description( "Cortex-M4" )]
            CortexM4,
            [Description( "Cortex-M7" )]
            CortexM7,
            [Description( "Cortex-R4" )]
            CortexR4,
            [Description( "Cortex-R5" )]
            CortexR5,
            [Description( "Cortex-A5" )]
            CortexA5,
            [Description( "Cortex-A7" )]
            CortexA7,
            [Description( "Cortex-A8" )]
            CortexA8,
            [Description( "Cortex-A9" )]
            CortexA9,
            [Description( "Cortex-A15" )]
            CortexA15,
            [Description( "Cortex-A17" )]
            CortexA17,
            [Description( "Cortex-A53" )]
            CortexA53,
            [Description( "Cortex-A57" )]
            CortexA57,
            [Description( "Cortex-A72" )]
            CortexA72,
            ARMV8MBL,
            ARMV8MML,
            other,
        }


        /// <summary>
        /// DSP presence offers two spellings of the same choice: the words DSP and NO_DSP, and the
        /// digit forms ONE and ZERO whose Descriptions are "1" and "0"; ANY's Description "*" is
        /// the wildcard. Implicit values are DSP=0, NO_DSP=1, ZERO=2, ONE=3, ANY=4.
        /// </summary>
        public enum DdspEnum
        {
            DSP,
            NO_DSP,
            [Description( "0" )]
            ZERO,
            [Description( "1" )]
            ONE,
            [Description( "*" )]
            ANY,
        }


        /// <summary>
        /// FPU setting; besides yes and no it separates SP_FPU and DP_FPU. The order differs from
        /// the DSP, MPU and TZ enums: here ONE sits between FPU and NO_FPU, giving FPU=0, ONE=1,
        /// NO_FPU=2, ZERO=3, SP_FPU=4, DP_FPU=5, ANY=6, so integers must not be compared across
        /// these enums.
        /// </summary>
        public enum DfpuEnum
        {
            FPU,
            [Description( "1" )]
            ONE,
            NO_FPU,
            [Description( "0" )]
            ZERO,
            SP_FPU,
            DP_FPU,
            [Description( "*" )]
            ANY,
        }


        /// <summary>
        /// Same shape as the DSP enum: MPU=0, NO_MPU=1, ZERO ("0")=2, ONE ("1")=3, ANY ("*")=4.
        /// </summary>
        public enum DmpuEnum
        {
            MPU,
            NO_MPU,
            [Description( "0" )]
            ZERO,
            [Description( "1" )]
            ONE,
            [Description( "*" )]
            ANY,
        }


        /// <summary>
        /// Same shape again for the TZ setting: TZ=0, NO_TZ=1, ZERO=2, ONE=3, ANY=4.
        /// </summary>
        public enum DtzEnum
        {
            TZ,
            NO_TZ,
            [Description( "0" )]
            ZERO,
            [Description( "1" )]
            ONE,
            [Description( "*" )]
            ANY,
        }


        /// <summary>
        /// Endianness; the Descriptions hold the hyphenated display text, and UNKNOWN is written as
        /// "*", the same wildcard the other enums use for ANY.
        /// </summary>
        public enum DendianEnum
        {
            [Description( "Little-endian" )]
            LITTLE,
            [Description( "Big-endian" )]
            BIG,
            [Description( "Configurable" )]
            CONFIGURABLE,
            [Description( "*" )]
            UNKNOWN,
        }


        /// <summary>
        /// Build output kind; exe is 0, lib is 1 and ANY, with Description "*", is 2.
        /// </summary>
        public enum CompilerOutputType
        {
            exe,
            lib,
            [Description( "*" )]
            ANY,
        }


        /// <summary>
        /// Debug protocols; the Descriptions hold the lower-case spellings while the member names
        /// are upper case.
        /// </summary>
        public enum DebugProtocolEnum
        {
            [Description("jtag")]
            JTAG,
            [Description("cjtag")]
            CJTAG,
            [Description("swd")]
            SWD,
        }


        /// <summary>
        /// Erase modes, again with lower-case Descriptions; SECTOR is value 0 and so the default of
        /// an unset field.
        /// </summary>
        public enum EraseTypeEnum
        {
            [Description( "sector" )]
            SECTOR,
            [Description( "full" )]
            FULL,
            [Description( "no" )]
            NO,
        }


        /// <summary>
        /// Toolchains; "G++" cannot be an identifier, so the member is Gpp and the text lives in
        /// the Description, while ANY once more stands for "*".
        /// </summary>
        public enum CompilerEnumType
        {
            GCC,
            ARMCC,
            IAR,
            Tasking,
            GHS,
            Cosmic,
            [Description( "G++" )]
            Gpp,
            [Description( "*" )]
            ANY,
        }


        /// <summary>
        /// Host platforms; all is value 0 and therefore what an unset field holds.
        /// </summary>
        public enum HostEnumType
        {
            all,
            win,
            linux,
            mac,
            other,
        }


        /// <summary>
        /// Board feature kinds, none with a Description. Several names also appear in the device
        /// feature enum, but each enum numbers its members independently, e.g. XTAL is 1 here and 8
        /// there, so values must never be cast from one to the other.
        /// </summary>
        public enum BoardFeatureTypeEnum
        {
            ODbg,
            XTAL,
            PWR,
            PWRSock,
            Batt,
            Curr,
            CoreOther,
            RAM,
            ROM,
            Memory,
            MemCard,
            MemoryOther,
            DIO,
            AIO,
            Proto,
            USB,
            ETH,
            SPI,
            I2C,
            RS232,
            RS422,
            RS485,
            CAN,
            IrDA,
            LineIn,
            LineOut,
            MIC,
            Edge,
            ConnOther,
            Button,
            Poti,
            Joystick,
            Touch,
            ContOther,
            Accelerometer,
            Gyro,
            Compass,
            TempSens,
            PressSens,
            LightSens,
            SensOther,
            CustomFF,
            ArduinoFF,
            FreedomFF,
            TowerFF,
            LED,
            Camera,
            LCD,
            GLCD,
            Speaker,
            Other,
        }


        /// <summary>
        /// Categories of board documents; setup is value 0 and the default.
        /// </summary>
        public enum BoardBookCategoryEnum
        {
            setup,
            schematic,
            overview,
            manual,
            other,
        }


        /// <summary>
        /// Device feature kinds; IO, DA and AD carry "I/O", "D/A" and "A/D" as Descriptions because
        /// '/' cannot appear in an identifier. Values are implicit, so inserting a member anywhere
        /// but the end shifts the values of every member after it.
        /// </summary>
        public enum DeviceFeatureTypeEnum
        {
            Crypto,
            NVIC,
            DMA,
            RNG,
            CoreOther,
            ExtBus,
            Memory,
            MemoryOther,
            XTAL,
            IntRC,
            PLL,
            RTC,
            ClockOther,
            PowerMode,
            VCC,
            Consumption,
            PowerOther,
            BGA,
            CSP,
            PLCC,
            QFN,
            QFP,
            SOP,
            DIP,
            PackageOther,
            IOs,
            ExtInt,
            Temp,
            ADC,
            DAC,
            TempSens,
            AnalogOther,
            PWM,
            Timer,
            WDT,
            TimerOther,
            MPSerial,
            CAN,
            ETH,
            I2C,
            I2S,
            LIN,
            SDIO,
            SPI,
            UART,
            USART,
            USBD,
            USBH,
            USBOTG,
            ComOther,
            Camera,
            GLCD,
            LCD,
            Touch,
            Other,
            [Description("I/O")]
            IO,
            [Description("D/A")]
            DA,
            [Description("A/D")]
            AD,
            Com,
            USB,
            Package,
            Backup,
        }


        /// <summary>
        /// Flash algorithm styles; Keil is value 0.
        /// </summary>
        public enum AlgorithmStyleType
        {
            Keil,
            IAR,
            CMSIS,
        }

        /// <summary>
        /// Memory region ids: IRAM1 to IRAM8 take values 0 to 7 and IROM1 to IROM8 take 8 to 15, so
        /// by position IROMn equals IRAMn plus 8.
        /// </summary>
        public enum MemoryIDTypeEnum
        {
            IRAM1,
            IRAM2,
            IRAM3,
            IRAM4,
            IRAM5,
            IRAM6,
            IRAM7,
            IRAM8,
            IROM1,
            IROM2,
            IROM3,
            IROM4,
            IROM5,
            IROM6,
            IROM7,
            IROM8,
        }


        /// <summary>
        /// Access kinds with values DP=0, AP=1, Mem=2.
        /// </summary>
        public enum DataPatchAccessTypeEnum
        {
            DP,
            AP,
            Mem
        }


        #endregion Properties


        #region Sub Classes

        /// <summary>
        /// Groups the CompileType, MemoryType, AlgorithmType, AdditionalFilesType/GroupType/ProjectFileType,
        /// BookType, DescriptionType, DeviceFeatureType, EnvironmentType, DebugPortType, DebugType & TraceType 
        /// </summary>
        /// <remarks>
        /// This group strictly follows the sequence order
        /// </remarks>
        public partial class DefaultDevicePropertiesGroup
        {
            /// <summary>
            /// Writes exactly one child element: the first non-null member in the chain below is
            /// written and all later ones are ignored. If every member is null the method writes
            /// nothing, not even an empty element.
            /// </summary>
            public void GenerateXml(XmlWriter writer)
            {
                // The test order decides which member wins when more than one is set; e.g. with
                // both Memory and Debug set only the memory element is written. Description is
                // written under the literal name "description" rather than a named constant.
                if (this.Compile != null)
                    this.Compile.GenerateXml(ELEMENT_NAME_COMPILE, writer);
                else if (this.Memory != null)
                    this.Memory.GenerateXml(ELEMENT_NAME_MEMORY, writer);
                else if (this.Algorithm != null)
                    this.Algorithm.GenerateXml(ELEMENT_NAME_ALGORITHM, writer);
                else if (this.Book != null)
                    this.Book.GenerateXml(ELEMENT_NAME_BOOK, writer);
                else if (this.Description != null)
                    this.Description.GenerateXml("description", writer);
                else if (this.DeviceFeature != null)
                    this.DeviceFeature.GenerateXml(ELEMENT_NAME_FEATURE, writer);
                else if (this.Environment != null)
                    this.Environment.GenerateXml(ELEMENT_NAME_ENVIRONMENT, writer);
                else if (this.DebugPort != null)
                    this.DebugPort.GenerateXml(ELEMENT_NAME_DEBUGPORT, writer);
                else if (this.Debug != null)
                    this.Debug.GenerateXml(ELEMENT_NAME_DEBUG, writer);
                else if (this.Trace != null)
                    this.Trace.GenerateXml(ELEMENT_NAME_TRACE, writer);
                else if( this.DebugVars != null )
                    this.DebugVars.GenerateXml( ELEMENT_NAME_DEBUGVARS, writer );
                else if (this.Sequences != null)
                    this.Sequences.GenerateXml(ELEMENT_NAME_SEQUENCES, writer);
            }
        }


        /// <summary>
        /// Groups the default Board Elements
        /// </summary>
        public class BoardElementsGroup
        {
            /// <summary>
            /// Element names that Parse matches on and GenerateXml writes back, one per kind of
            /// child, so reading and writing use the same text.
            /// </summary>
            private const string ELEMENT_NAME_description   = "description";
            private const string ELEMENT_NAME_feature       = "feature";
            private const string ELEMENT_NAME_mountedDevice = "mountedDevice";
            private const string ELEMENT_NAME_compatibleDevice = "compatibleDevice";
            private const string ELEMENT_NAME_image         = "image";
            private const string ELEMENT_NAME_debugInterface= "debugInterface";
            private const string ELEMENT_NAME_book          = "book";

            /// <summary>
            /// Each constructor assigns just one of these readonly fields, so at most one of them
            /// is non-null and GenerateXml can tell from that which child to write.
            /// </summary>
            public readonly string Description;
            public readonly BoardFeatureType Feature;
            public readonly BoardsDeviceType MountedDevice;
            public readonly CompatibleDeviceType CompatibleDevice;
            public readonly Image Img;
            public readonly DebugInterfaceType DebugInterface;
            public readonly BoardsBookType Book;

            /// <summary>
            /// Image child element with two optional attributes, small and large.
            /// </summary>
            public class Image
            {
                private const string ATTRIBUTE_small    = "small";
                private const string ATTRIBUTE_large    = "large";

                public readonly string Small;
                public readonly string Large;

                /// <summary>
                /// Either argument may be null, which stands for an absent attribute.
                /// </summary>
                public Image( string small, string large )
                {
                    this.Small = small;
                    this.Large = large;
                }

                /// <summary>
                /// A missing attribute becomes null, while a present but empty attribute stays an
                /// empty string, so the two cases stay distinct when written back by GenerateXml.
                /// </summary>
                internal static Image Parse( XmlElement element )
                {
                    string small = element.HasAttribute( ATTRIBUTE_small )
                                 ? element.Attributes[ ATTRIBUTE_small ].Value
                                 : null;

                    string large = element.HasAttribute( ATTRIBUTE_large )
                                 ? element.Attributes[ ATTRIBUTE_large ].Value
                                 : null;

                    return new Image( small, large );
                }

                /// <summary>
                /// Writes the element with only the non-null attributes; an Image with both values
                /// null produces an empty element with no attributes.
                /// </summary>
                public void GenerateXml( string elementName, XmlWriter writer )
                {
                    writer.WriteStartElement( elementName );

                    if( this.Small != null )
                    {
                        writer.WriteAttributeString( ATTRIBUTE_small, this.Small );
                    }

                    if( this.Large != null )
                    {
                        writer.WriteAttributeString( ATTRIBUTE_large, this.Large );
                    }

                    writer.WriteEndElement();
                }
            }

            /// <summary>
            /// One constructor per child kind; each stores its argument in a single field and
            /// leaves the others null.
            /// </summary>
            public BoardElementsGroup( string          description      ) { this.Description      = description;      }
            public BoardElementsGroup( BoardFeatureType feature          ) { this.Feature          = feature;          }
            public BoardElementsGroup( BoardsDeviceType mountedDevice    ) { this.MountedDevice    = mountedDevice;    }
            public BoardElementsGroup( CompatibleDeviceType compatibleDevice ) { this.CompatibleDevice = compatibleDevice; }
            public BoardElementsGroup( Image            img              ) { this.Img              = img;              }
            public BoardElementsGroup( DebugInterfaceType debugInterface ) { this.DebugInterface = debugInterface; }
            public BoardElementsGroup( BoardsBookType   book             ) { this.Book             = book;             }

            /// <summary>
            /// Picks the child parser by element name; any name outside the seven known ones
            /// returns null, so callers must skip or reject a null result. A description element
            /// keeps only its InnerText, so any markup nested inside it is reduced to its text.
            /// </summary>
            internal static BoardElementsGroup Parse( XmlElement element )
            {
                switch( element.Name )
                {
                    case ELEMENT_NAME_description:
                        return new BoardElementsGroup( element.InnerText );
                    case ELEMENT_NAME_feature:
                        return new BoardElementsGroup( BoardFeatureType.Parse( element ) );
                    case ELEMENT_NAME_mountedDevice:
                        return new BoardElementsGroup( BoardsDeviceType.Parse( element ) );
                    case ELEMENT_NAME_compatibleDevice:
                        return new BoardElementsGroup( CompatibleDeviceType.Parse( element ) );
                    case ELEMENT_NAME_image:
                        return new BoardElementsGroup( Image.Parse( element ) );
                    case ELEMENT_NAME_debugInterface:
                        return new BoardElementsGroup( DebugInterfaceType.Parse( element ) );
                    case ELEMENT_NAME_book:
                        return new BoardElementsGroup( BoardsBookType.Parse( element ) );
                    default:
                        return null;
                }
            }

            /// <summary>
            /// Writes the one child that is set; if none is, as with a group built from a null
            /// description string, nothing is written.
            /// </summary>
            public void GenerateXml( XmlWriter writer )
            {
                if( this.Description      != null ) 
                {
                    // WriteElementString writes the description as escaped text content of a new
                    // element.
                    writer.WriteElementString( ELEMENT_NAME_description, this.Description );
                }
                else if( this.Feature != null ) 
                {
                    this.Feature.GenerateXml( ELEMENT_NAME_feature, writer );
                }
                else if( this.MountedDevice    != null )
                {
                    this.MountedDevice.GenerateXml( ELEMENT_NAME_mountedDevice, writer );
                }
                else if( this.CompatibleDevice != null ) 
                {
                    this.CompatibleDevice.GenerateXml( ELEMENT_NAME_compatibleDevice, writer );
                }
                else if( this.Img != null ) 
                { 
                    this.Img.GenerateXml( ELEMENT_NAME_image, writer );
                }
                else if( this.DebugInterface != null )
                {
                    this.DebugInterface.GenerateXml( ELEMENT_NAME_debugInterface, writer );
                }
                else if( this.Book != null ) 
                {
                    this.Book.GenerateXml( ELEMENT_NAME_book, writer );
                }
            }
        }


        /// <summary>
        /// Groups the ExampleAttributeType's Categories, Components & Keywords
        /// </summary>
        /// <remarks>
        /// This group strictly follows the sequence order
        /// </remarks>
        public class ExampleAttributesType
        {
            private const string ELEMENT_NAME_category  = "category";
            private const string ELEMENT_NAME_component = "component";
            private const string ELEMENT_NAME_keyword   = "keyword";

            /// <summary>
            /// Read-only views created in the constructor; items cannot be added or removed through
            /// them.
            /// </summary>
            public readonly IList<string>               Categories;
            public readonly IList<ComponentCategoryType> Components;
            public readonly IList<string>               Keywords;

            /// <summary>
            /// ReadOnlyCollection wraps the given lists rather than copying them, so later changes
            /// to a passed list show through these fields; a null list throws ArgumentNullException
            /// here.
            /// </summary>
            public ExampleAttributesType( IList<string> categories, IList<ComponentCategoryType> components, IList<string> keywords )
            {
                this.Categories = new ReadOnlyCollection<string>( categories );
                this.Components = new ReadOnlyCollection<ComponentCategoryType>( components );
                this.Keywords   = new ReadOnlyCollection<string>( keywords );
            }

            /// <summary>
            /// Sorts category, component and keyword children into three lists, skipping text,
            /// whitespace and comment nodes. Any other child element name makes the whole parse
            /// return null, dropping everything read so far.
            /// </summary>
            internal static ExampleAttributesType Parse( XmlElement element )
            {
                List<string> categories             = new List<string>();
                List<ComponentCategoryType> components = new List<ComponentCategoryType>();
                List<string> keywords               = new List<string>();

                foreach( XmlNode node in element.ChildNodes )
                {
                    if( node is XmlElement child )
                    {
                        switch( child.Name )
                        {
                            case ELEMENT_NAME_category:
                                categories.Add( child.InnerText );
                                break;
                            case ELEMENT_NAME_component:
                                components.Add( ComponentCategoryType.Parse( child ) );
                                break;
                            case ELEMENT_NAME_keyword:
                                keywords.Add( child.InnerText );
                                break;
                            default:
                                return null;    // malformed ExampleAttributesType element
                        }
                    }
                }

                return new ExampleAttributesType( categories, components, keywords );
            }


            /// <summary>
            /// Writes all categories, then all components, then all keywords, whatever order the
            /// source had; e.g. input keyword, category, keyword comes out as category, keyword,
            /// keyword. With all three lists empty only the empty wrapper element is written.
            /// </summary>
            public void GenerateXml( string elementName, XmlWriter writer )
            {
                writer.WriteStartElement( elementName );

                if( this.Categories.Count > 0 )
                {
                    foreach( string category in this.Categories )
                    {
                        writer.WriteElementString( ELEMENT_NAME_category, category );
                    }
                }

                if( this.Components.Count > 0 )
                {
                    foreach( ComponentCategoryType component in this.Components )
                    {
                        component.GenerateXml( ELEMENT_NAME_component, writer );
                    }
                }

                if( this.Keywords.Count > 0 )
                {
                    foreach( string keyword in this.Keywords )
                    {
                        writer.WriteElementString( ELEMENT_NAME_keyword, keyword );
                    }
                }

                writer.WriteEndElement();
            }
        }


        /// <summary>
        /// Groups the 'bundle' and 'component' element types of the ComponentListType->ComponentCategoryType->CategoryItemsType
        /// </summary>
        /// <remarks>
        /// This group strictly follows the sequence order
        /// </remarks>
        [DebuggerDisplay("{DebuggerDisplay,nq}")]
        public class ComponentGroup
        {
            private const string ELEMENT_NAME_bundle    = "bundle";
            private const string ELEMENT_NAME_component = "component";

            /// <summary>
            /// The constructors set exactly one of Bundle or Component.
            /// </summary>
            public readonly BundleType Bundle;
            public readonly ComponentType Component;

            public ComponentGroup( BundleType bundle )
            {
                this.Bundle = bundle;
            }

            public ComponentGroup( ComponentType component )
            {
                this.Component = component;
            }

            /// <summary>
            /// Takes the class from the bundle when there is one, otherwise from the component, and
            /// yields null when neither is set.
            /// </summary>
            public CclassType CClass
            {
                get
                {
                    return this.Bundle == null ? this.Component == null ? null : this.Component.CClass : this.Bundle.CClass;
                }
            }

            /// <summary>
            /// Only the name bundle is checked; every other element name, not just component, is
            /// handed to the component parser.
            /// </summary>
            internal static ComponentGroup Parse( XmlElement element )
            {
                return element.Name == ELEMENT_NAME_bundle
                       ? new ComponentGroup( BundleType.Parse( element ) )
                       : new ComponentGroup( ComponentType.Parse( element ) );
            }

            /// <summary>
            /// A group without a bundle is written as a component element.
            /// </summary>
            public void GenerateXml( XmlWriter writer )
            {
                if( this.Bundle != null )
                {
                    this.Bundle.GenerateXml( ELEMENT_NAME_bundle, writer );
                }
                else
                {
                    this.Component.GenerateXml( ELEMENT_NAME_component, writer );
                }
            }

            /// <summary>
            /// Text shown by the class's DebuggerDisplay attribute, where nq drops the surrounding
            /// quotes; it passes on the child's own DebuggerDisplay text.
            /// </summary>
            public string DebuggerDisplay
            {
                get
                {
                    return string.Format("{0}", this.Bundle != null ? this.Bundle.DebuggerDisplay : this.Component.DebuggerDisplay);
                }
            }
        }


        /// <summary>
        /// Groups the AdditionalFilesType/GroupType/ProjectFileType
        /// </summary>
        /// <remarks>
        /// This group strictly follows the sequence order
        /// </remarks>
        public class FileOrGroup
        {
            private const string ELEMENT_NAME_file  = "file";
            private const string ELEMENT_NAME_group = "group";

            /// <summary>
            /// The constructors each assign one of these, so at most one of File or Group is set.
            /// </summary>
            public readonly ProjectFileType File;
            public readonly GroupType Group;

            public FileOrGroup( ProjectFileType file )
            {
                this.File = file;
            }

            public FileOrGroup( GroupType group )
            {
                this.Group = group;
            }

            /// <summary>
            /// Unknown element names return null instead of throwing, so the caller must handle a
            /// null entry.
            /// </summary>
            internal static FileOrGroup Parse( XmlElement element )
            {
                switch( element.Name )
                {
                    case ELEMENT_NAME_file:
                        return new FileOrGroup( ProjectFileType.Parse( element ) );
                    case ELEMENT_NAME_group:
                        return new FileOrGroup( GroupType.Parse( element ) );
                    default:
                        return null;
                }
            }

            /// <summary>
            /// File is tested before Group; if neither is set, nothing is written.
            /// </summary>
            public void GenerateXml( XmlWriter writer )
            {
                if( this.File != null )
                {
                    this.File.GenerateXml( ELEMENT_NAME_file, writer );
                }
                else if( this.Group != null )
                {
                    this.Group.GenerateXml( ELEMENT_NAME_group, writer );
                }
            }
        }

        #endregion Sub Classes
    }
}
