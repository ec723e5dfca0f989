/*
 * Holds per-user drawing settings, persisted through CyLocalFileSettingsProvider: a last-used
 * template, margin, font, line and fill. Each stored value goes through the base indexer by name.
 * The Color properties convert to and from the stored ARGB integers. CreateLinePen and
 * CreateFillBrush build GDI+ objects from these values, or return null when drawing is switched
 * off.
 */
using System.Configuration;
using System.Drawing;

using NorleNo.Common.Base;

namespace NorleNo.Gde.Common.Properties
{
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class ValleRixSettings : CyApplicationSettingsBase
    {
        #region Constructor

        public ValleRixSettings()
        {
            // UpgradeRequired defaults to true, so it reads true whenever the store holds no saved
            // value for it. Upgrade then carries values over from the previous settings version.
            // The flag is cleared so later constructions skip this step, though the false value
            // only persists once the settings are saved.
            if (UpgradeRequired)
            {
                this.Upgrade();
                UpgradeRequired = false;
            }
        }

        #endregion

        #region Upgrade required

        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool UpgradeRequired
        {
            get
            {
                return ((bool)(this["UpgradeRequired"]));
            }
            set
            {
                this["UpgradeRequired"] = value;
            }
        }

        #endregion

        #region Last used template

        [UserScopedSetting()]
        [DefaultSettingValue("")]
        public string LastSchematicSheetTemplateUsed
        {
            get
            {
                return ((string)(this["LastSchematicSheetTemplateUsed"]));
            }
            set
            {
                this["LastSchematicSheetTemplateUsed"] = value;
            }
        }

        #endregion

        #region Margin color

        /// <summary>
        /// Stored as a packed ARGB integer in the form Color.ToArgb produces.
        /// </summary>
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("-16776961")]
        public int MarginColorArgb
        {
            get
            {
                return ((int)(this["MarginColorArgb"]));
            }
            set
            {
                this["MarginColorArgb"] = value;
            }
        }

        #endregion

        #region Font color

        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("-16777216")]
        public int FontColorArgb
        {
            get
            {
                return ((int)(this["FontColorArgb"]));
            }
            set
            {
                this["FontColorArgb"] = value;
            }
        }

        /// <summary>
        /// Color.FromArgb returns an unnamed Color. If Color.Black is assigned and then read back,
        /// the result has the same ARGB but does not compare equal to Color.Black with ==, because
        /// Color equality also compares names. Compare ToArgb values instead.
        /// </summary>
        public Color FontColor
        {
            get
            {
                return Color.FromArgb(FontColorArgb);
            }
            set
            {
                FontColorArgb = value.ToArgb();
            }
        }

        /// <summary>
        /// The default string is turned into a Font by the settings serializer through Font's type
        /// converter when no user value exists.
        /// </summary>
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("Microsoft Sans Serif, 10pt")]
        public Font Font
        {
            get
            {
                return ((Font)(this["Font"]));
            }
            set
            {
                this["Font"] = value;
            }
        }

        /// <summary>
        /// The default "Near" is parsed into StringAlignment.Near.
        /// </summary>
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("Near")]
        public StringAlignment FontAlignment
        {
            get
            {
                return ((StringAlignment)(this["FontAlignment"]));
            }
            set
            {
                this["FontAlignment"] = value;
            }
        }


        #endregion

        #region Line color, line weight, style

        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("-16777216")]
        public int LineColorArgb
        {
            get
            {
                return ((int)(this["LineColorArgb"]));
            }
            set
            {
                this["LineColorArgb"] = value;
            }
        }

        public Color LineColor
        {
            get
            {
                return Color.FromArgb(LineColorArgb);
            }
            set
            {
                LineColorArgb = value.ToArgb();
            }
        }

        /// <summary>
        /// When true, CreateLinePen returns null regardless of LineColor and LineWeight.
        /// </summary>
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("false")]
        public bool NoLine
        {
            get
            {
                return ((bool)(this["NoLine"]));
            }
            set
            {
                this["NoLine"] = value;
            }
        }

        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("0")]
        public float LineWeight
        {
            get
            {
                return ((float)(this["LineWeight"]));
            }
            set
            {
                this["LineWeight"] = value;
            }
        }

        /// <summary>
        /// A null return means no outline should be drawn, so callers must check for it. A non-null
        /// Pen is new on each call and is the caller's to dispose.
        /// </summary>
        public Pen CreateLinePen()
        {
            if (NoLine)
            {
                return null;
            }

            return new Pen(LineColor) { Width = LineWeight };
        }

        #endregion

        #region Fill color, fill style

        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("-1")]
        public int FillColorArgb
        {
            get
            {
                return ((int)(this["FillColorArgb"]));
            }
            set
            {
                this["FillColorArgb"] = value;
            }
        }

        public Color FillColor
        {
            get
            {
                return Color.FromArgb(FillColorArgb);
            }
            set
            {
                FillColorArgb = value.ToArgb();
            }
        }

        /// <summary>
        /// When true, CreateFillBrush returns null regardless of FillColor.
        /// </summary>
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("false")]
        public bool NoFill
        {
            get
            {
                return ((bool)(this["NoFill"]));
            }
            set
            {
                this["NoFill"] = value;
            }
        }

        /// <summary>
        /// A null return means no fill should be drawn. Otherwise a new SolidBrush is built in
        /// FillColor on each call, and the caller must dispose it.
        /// </summary>
        public Brush CreateFillBrush()
        {
            if (NoFill)
            {
                return null;
            }

            return new SolidBrush(FillColor);
        }

        #endregion
    }
}
