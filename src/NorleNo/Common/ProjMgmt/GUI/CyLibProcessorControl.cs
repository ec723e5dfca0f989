/*
 * A new-project wizard panel that lets the user pick library processors, with one checkbox per
 * processor type other than NoTarget and HardwareAccelerator. Each checkbox is tagged with the
 * generic processor for its type. Any check change recomputes whether the chosen processors share
 * at least one toolchain, marks every checked box with an error icon when they do not, and raises
 * DataChanged. SelectedProcessors reads and writes the selection through the checkbox tags.
 * InitDisplayImpl seeds the selection from the wizard data, and the base class mutes DataChanged
 * during that call.
 */
namespace NorleNo.Common.ProjMgmt.GUI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using NorleNo.Common.Base;
    using NorleNo.Common.Db.DeviceDb.Catalog;
    using NorleNo.Common.ProjMgmt.Toolchains;

    public class CyLibProcessorControl : CyNewPrjWizardPanelControl
    {
        /// <summary>
        /// Built once in PopulateTable in enum value order. Dispose walks this list to detach the
        /// CheckedChanged handlers.
        /// </summary>
        private List<CheckBox> m_cBoxes;
        private readonly TableLayoutPanel m_layoutPanel = new TableLayoutPanel();
        private readonly ErrorProvider m_errorProvider;
        private IContainer components;

        public CyLibProcessorControl()
        {
            this.InitializeComponent();

            // Must come after InitializeComponent, which creates the container that owns the
            // provider and later disposes it.
            this.m_errorProvider = new ErrorProvider(this.components);
            this.m_errorProvider.BlinkRate = 0;

            this.InitializeTableLayoutPanel();
            this.PopulateTable();

            // An empty selection also counts as error-free, matching UpdateToolchainErrors.
            this.HasError = false;
        }

        /// <summary>
        /// Reads each checkbox's auto-sized width, then fixes every box to the widest one. For
        /// example, widths 80, 120 and 95 all become 120. This only works after the boxes have been
        /// auto-sized, which is why PopulateTable calls it after adding them.
        /// </summary>
        private void NormalizeCheckboxes()
        {
            int maxWidth = 0;

            foreach (CheckBox cBox in this.m_cBoxes)
            {
                maxWidth = Math.Max(cBox.Width, maxWidth);
            }

            foreach (CheckBox cBox in this.m_cBoxes)
            {
                cBox.AutoSize = false;
                cBox.Width = maxWidth;
            }
        }

        private void InitializeTableLayoutPanel()
        {
            this.m_layoutPanel.Dock = DockStyle.Fill;

            //Add a single column
            this.m_layoutPanel.ColumnCount = 1;
            this.m_layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize, 100.0f));
            this.m_layoutPanel.Parent = this;

            this.Controls.Add(this.m_layoutPanel);
        }
        
        private void PopulateTable()
        {
            this.m_cBoxes = new List<CheckBox>();

            foreach (CyDcProcessorType processorType in Enum.GetValues(typeof(CyDcProcessorType)))
            {
                switch (processorType)
                {
                    // These two types get no checkbox, so they can never appear in
                    // SelectedProcessors.
                    case CyDcProcessorType.NoTarget:
                        break;
                    case CyDcProcessorType.HardwareAccelerator:
                        break;
                    default:
                        CyDcProcessor processor = CyDcProcessor.GetGenericProcessorForType(processorType);
                        CheckBox cBox = new CheckBox
                                            {
                                                Tag = processor,
                                                AutoSize = true,
                                                Text = processor.ToString()
                                            };

                        // This handler fires again for every box that the SelectedProcessors
                        // setter changes.
                        cBox.CheckedChanged += this.UpdateToolchainErrors;
                        m_cBoxes.Add(cBox);
                        cBox.Margin = new Padding(0);
                        break;
                }
            }

            this.m_layoutPanel.Controls.AddRange(m_cBoxes.ToArray());
            this.NormalizeCheckboxes();
        }

        /// <summary>
        /// Intersects the supported-toolchain sets of all checked processors, starting from the
        /// first. For example, {A,B} and {B,C} leave {B}, which is no error. Adding a third
        /// processor that supports only {C} empties the set and sets HasError. A single processor
        /// with no supported toolchains is also an error.
        /// </summary>
        private void UpdateToolchainErrors(object sender, EventArgs arg)
        {
            this.HasError = false;

            // The explicit enumerator separates the first processor, whose set seeds the
            // intersection, from the rest.
            using (IEnumerator<CyDcProcessor> selectedProcessors = this.SelectedProcessors.GetEnumerator())
            {
                if (selectedProcessors.MoveNext())
                {
                    //Set the supported tool chain from the first selected processor
                    var toolchainManager = CyToolchainMgr.GetAppPlugin();
                    HashSet<ICyToolChain> needToSupportToolchains = new HashSet<ICyToolChain>(
                        toolchainManager.GetSupportedToolchains(selectedProcessors.Current.Type));

                    while (selectedProcessors.MoveNext())
                    {
                        needToSupportToolchains.IntersectWith(
                            toolchainManager.GetSupportedToolchains(selectedProcessors.Current.Type));
                    }

                    this.HasError = needToSupportToolchains.Count == 0;
                }
            }

            foreach (CheckBox cBox in this.m_cBoxes)
            {
                string error;

                // Unchecked boxes always have their icon cleared, even while the remaining
                // selection is in error.
                if (cBox.Checked && this.HasError)
                {
                    error = CyPrjMgmtResource.ProcessorSetDoesNotShareToolchain;
                }
                else
                {
                    error = string.Empty;
                }

                this.m_errorProvider.SetError(cBox, error);
                this.m_errorProvider.SetIconAlignment(cBox, ErrorIconAlignment.MiddleRight);

            }

            // Raised on every change; the base class suppresses it while InitDisplay runs.
            this.OnDataChanged(EventArgs.Empty);
        }

        /// <summary>
        /// The getter builds a new list on every call, in checkbox order. The setter checks only
        /// the boxes whose tag is contained in the value, and null unchecks all of them.
        /// </summary>
        public IEnumerable<CyDcProcessor> SelectedProcessors
        {
            get
            {
                List<CyDcProcessor> procs = new List<CyDcProcessor>();

                foreach (CheckBox cBox in this.m_cBoxes)
                {
                    if (cBox.Checked)
                    {
                        procs.Add(cBox.Tag as CyDcProcessor);
                    }
                }

                return procs;
            }
            set
            {
                foreach (CheckBox cBox in this.m_cBoxes)
                {
                    CyDcProcessor thisTyp = cBox.Tag as CyDcProcessor;
                    // Matching relies on how CyDcProcessor compares for equality, because each tag
                    // is a generic processor per type.
                    cBox.Checked = value != null && value.Contains(thisTyp);
                }
            }
        }

        public bool HasError { get; set; }

        protected override void InitDisplayImpl(CyNewPrjWizardData data)
        {
            this.SelectedProcessors = data.OutputData.LibraryProcessors;
            base.InitDisplayImpl(data);
        }

        /// <summary>
        /// The handlers are detached only inside this branch; InitializeComponent always creates
        /// the components container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                foreach (CheckBox cBox in this.m_cBoxes)
                {
                    cBox.CheckedChanged -= this.UpdateToolchainErrors;
                }

                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.components = new System.ComponentModel.Container();
            // 
            // CyLibProcessorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "CyLibProcessorControl";
            this.Size = new System.Drawing.Size(112, 122);
            this.ResumeLayout(false);

        }
    }
}
