/*
 * Builds an options panel that adds an I2C address box and a sub-address size list above a hosted
 * BrinoVexOptions control, which fills the panel below them. The constructor copies the address
 * and size from the settings object into the controls and properties before attaching the change
 * handlers. After that, each edit re-reads both controls into Address and SubAddressSize and
 * raises DoOptionsChanged. SaveSettings writes those properties back, saves the settings and then
 * saves the hosted control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport.GUI
{
	#region CyI2cOptionsWrapper Class

	public class CyI2cOptionsWrapper : BrinoVexOptions
    {
        #region Members

		bool m_supportsSubAddr;
        BrinoVexOptions m_baseControl;

		IContainer components;
		ComboBox m_cboMemOffsetSize;
		Label m_lblMemOffsetSize;
		TextBox m_txtAddress;
		Label m_lblAddress;
		Panel m_pnlHost;
		ToolTip m_toolTip;

		#endregion

		#region Constructors

		public CyI2cOptionsWrapper(ICyI2cSettings settings, BrinoVexOptions baseControl)
		{
			InitializeComponent();

			Settings = settings;

			m_supportsSubAddr = true;

			// load i2c (channel specific) settings
			m_txtAddress.Text = settings.SelectedI2cAddress.ToString();
			Address = settings.SelectedI2cAddress;
			
			// The list holds three items, so the stored size must be -1 to 2 or the ComboBox
			// throws.
			m_cboMemOffsetSize.SelectedIndex = settings.SelectedI2cMemoryOffsetSize;
			SubAddressSize = settings.SelectedI2cMemoryOffsetSize;

			m_toolTip.SetToolTip(m_txtAddress, Transport.resource.I2cAddrToolTip);

			baseControl.Dock = DockStyle.Fill;
			m_pnlHost.Controls.Add(baseControl);

			m_baseControl = baseControl;

			// Handlers are attached only after loading, so the initial assignments above do not
			// raise DoOptionsChanged.
			m_txtAddress.TextChanged += OptionChanged;
			m_cboMemOffsetSize.SelectedIndexChanged += OptionChanged;
		}

		#endregion

		#region Properties

		public ICyI2cSettings Settings { get; private set; }

		public bool SupportSubAddress
		{
			get { return m_supportsSubAddr; }
			set
			{ 
				m_supportsSubAddr = value;

				m_cboMemOffsetSize.Visible = value;
				m_lblMemOffsetSize.Visible = value;

				// With the designer sizes, the list's bottom is 29+21=50 and the gap between the
				// address box and the list is 29-23=6, so the panel starts at 56. When hidden, the
				// panel moves up to 29.
				m_pnlHost.Top = value
					? m_cboMemOffsetSize.Bottom + (m_cboMemOffsetSize.Top - m_txtAddress.Bottom)
					: m_cboMemOffsetSize.Top;

				m_pnlHost.Height = this.Height - m_pnlHost.Top;
			 }
		}

		public int Address { get; set; }

		public int SubAddressSize { get; internal set; }

		public override bool ValidSettings
		{
			get
			{
				int addr;
				bool validAddr = CyBasic.ParseIntegerStrict(m_txtAddress.Text, out addr);

				// Both the address text and the hosted control must be valid, and the parsed
				// address must be non-negative.
				return validAddr && addr >= 0 && m_baseControl.ValidSettings;
			}
		}

		public override void SaveSettings()
		{
			Settings.SelectedI2cMemoryOffsetSize = SubAddressSize;
			Settings.SelectedI2cAddress = Address;
			
			Settings.Save();

			// Only the first control in the panel is saved, and only if it is a BrinoVexOptions.
			if(m_pnlHost.Controls.Count > 0)
			{
				BrinoVexOptions t = m_pnlHost.Controls[0] as BrinoVexOptions;

				if(t != null)
				{
					t.SaveSettings();
				}
			}
		}

		#endregion

		#region GUI Events

		private void OptionChanged(object sender, EventArgs e)
		{
			int tmpAddr;
			CyBasic.ParseIntegerStrict(m_txtAddress.Text, out tmpAddr);
			Address = tmpAddr;
			// The selected index itself is stored as the size: None, 1-Byte and 2-Bytes map to 0,
			// 1 and 2.
			SubAddressSize = m_cboMemOffsetSize.SelectedIndex;

			DoOptionsChanged();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new Container();
			this.m_cboMemOffsetSize = new ComboBox();
			this.m_lblMemOffsetSize = new Label();
			this.m_txtAddress = new TextBox();
			this.m_lblAddress = new Label();
			this.m_pnlHost = new Panel();
			this.m_toolTip = new ToolTip(this.components);
			this.SuspendLayout();
			// 
			// m_cboMemOffsetSize
			// 
			this.m_cboMemOffsetSize.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.m_cboMemOffsetSize.DropDownStyle = ComboBoxStyle.DropDownList;
			this.m_cboMemOffsetSize.FormattingEnabled = true;
			this.m_cboMemOffsetSize.Items.AddRange(new object[] {
				"None",
				"1-Byte",
				"2-Bytes"});
			this.m_cboMemOffsetSize.Location = new Point(77, 29);
			this.m_cboMemOffsetSize.Margin = new Padding(3, 3, 15, 3);
			this.m_cboMemOffsetSize.Name = "m_cboMemOffsetSize";
			this.m_cboMemOffsetSize.Size = new Size(59, 21);
			this.m_cboMemOffsetSize.TabIndex = 29;
			// 
			// m_lblMemOffsetSize
			// 
			this.m_lblMemOffsetSize.AutoSize = true;
			this.m_lblMemOffsetSize.ImeMode = ImeMode.NoControl;
			this.m_lblMemOffsetSize.Location = new Point(2, 32);
			this.m_lblMemOffsetSize.Margin = new Padding(2, 0, 2, 0);
			this.m_lblMemOffsetSize.Name = "m_lblMemOffsetSize";
			this.m_lblMemOffsetSize.Size = new Size(69, 13);
			this.m_lblMemOffsetSize.TabIndex = 30;
			this.m_lblMemOffsetSize.Text = "Sub-address:";
			this.m_lblMemOffsetSize.TextAlign = ContentAlignment.TopRight;
			// 
			// m_txtAddress
			// 
			this.m_txtAddress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.m_txtAddress.Location = new Point(77, 3);
			this.m_txtAddress.Margin = new Padding(3, 3, 15, 3);
			this.m_txtAddress.Name = "m_txtAddress";
			this.m_txtAddress.Size = new Size(59, 20);
			this.m_txtAddress.TabIndex = 27;
			// 
			// m_lblAddress
			// 
			this.m_lblAddress.AutoSize = true;
			this.m_lblAddress.ImeMode = ImeMode.NoControl;
			this.m_lblAddress.Location = new Point(2, 6);
			this.m_lblAddress.Margin = new Padding(2, 0, 2, 0);
			this.m_lblAddress.Name = "m_lblAddress";
			this.m_lblAddress.Size = new Size(66, 13);
			this.m_lblAddress.TabIndex = 28;
			this.m_lblAddress.Text = "I2C address:";
			this.m_lblAddress.TextAlign = ContentAlignment.TopRight;
			// 
			// m_pnlHost
			// 
			this.m_pnlHost.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.m_pnlHost.Location = new Point(0, 55);
			this.m_pnlHost.Margin = new Padding(2);
			this.m_pnlHost.Name = "m_pnlHost";
			this.m_pnlHost.Size = new Size(150, 51);
			this.m_pnlHost.TabIndex = 31;
			// 
			// CyI2cOptionsWrapper
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.m_pnlHost);
			this.Controls.Add(this.m_cboMemOffsetSize);
			this.Controls.Add(this.m_lblMemOffsetSize);
			this.Controls.Add(this.m_txtAddress);
			this.Controls.Add(this.m_lblAddress);
			this.Margin = new Padding(2);
			this.Name = "CyI2cOptionsWrapper";
			this.Size = new Size(150, 106);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	};
	#endregion
}
