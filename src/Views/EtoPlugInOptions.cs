/*
 * Builds a settings page for Rhino's options dialog that loads the plug-in's stored layer names,
 * dimension style names, template path and contour and mesh values into Eto controls, and writes
 * them back. The outer page class creates the inner panel the first time its control is requested,
 * then forwards the dialog's activate, apply and cancel calls to it. Each activation refreshes the
 * layer and dimension style lists from the active document and reloads every control from the
 * plug-in's PersistentSettings. Apply writes the values back only when the minor contour increment
 * is below the major one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.DocObjects;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;

using TELSAZO.Grade;
using TELSAZO.Grade.Data;
using TELSAZO.Grade.Extensions;
using TELSAZO.Grade.Language;

namespace TELSAZO.Grade.Views
{
    /// <summary>
    /// Represents a custom options dialog page that can be used with Rhino's modeless options dialog.
    /// </summary>
    class EtoPlugInOptions : OptionsDialogPage
    {
        /// <summary>
        /// Stays null until PageControl is first read; the forwarding methods below treat null as
        /// "nothing to do".
        /// </summary>
        EtoOptionsPageControl m_page_control = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="EtoPlugInOptions"/> class.
        /// </summary>
        public EtoPlugInOptions()
          : base("CalviVia")
        {
        }

        /// <summary>
        /// Called when this options dialog page is activated.
        /// </summary>
        /// <param name="active">
        /// True if the page is being activated. False if the page is being deactivated.
        /// </param>
        /// <returns>True on success. False on failure.</returns>
        public override bool OnActivate(bool active)
        {
            // Before the panel exists there are no controls to fill, so activation reports success
            // without doing anything.
            return m_page_control is null
              ? true
              : m_page_control.OnActivate(active);
        }

        /// <summary>
        /// Called when the user clicks OK on the options dialog.
        /// The PersistentSettings collection will be automatically saved if the plug-in's Setting property
        /// is used to access PlugIn.Settings.
        /// </summary>
        /// <returns>True on success. False on failure.</returns>
        public override bool OnApply()
        {
            // With no panel there are no edits to save, so success is reported. Otherwise the
            // panel's result is passed on, and a false result comes back when its increment check
            // fails.
            return m_page_control is null
              ? true
              : m_page_control.OnApply();
        }

        /// <summary>
        /// The user clicked Cancel. This function can be used to do any cleanup related
        /// to stopping a dialog page.
        /// The PersistentSettings will not be saved.
        /// </summary>
        public override void OnCancel()
        {
            // Cancel has nothing to discard until the panel has been built.
            if (m_page_control is null) return;

            m_page_control.OnCancel();
        }

        /// <summary>
        /// Gets the user interface control for this options dialog page.
        /// </summary>
        public override object PageControl
        {
            // Builds the panel once, caches it in the field and returns the same instance on every
            // later read, so edits survive while the dialog stays open.
            get { return m_page_control ?? (m_page_control = new EtoOptionsPageControl()); }
        }

        /// <summary>
        /// Gets an icon for this options dialog page.
        /// </summary>
        public override System.Drawing.Image PageImage
        {
            // Converts the embedded application icon resource into a bitmap each time the dialog
            // reads this property.
            get { return AssemblyResource.appicon.ToBitmap(); }
        }

        /// <summary>
        /// A section heading: label text followed by a horizontal divider line that fills the rest
        /// of the row.
        /// </summary>
        private class LabelSeparator : Panel
        {
            readonly Label m_label;
            readonly Divider m_divider;

            /// <summary>
            /// Passes straight through to the inner label, so setting it in an object initializer
            /// relabels the heading.
            /// </summary>
            public string Text
            {
                get { return m_label.Text; }
                set { m_label.Text = value; }
            }
            /// <summary>
            /// Passes through to the divider. The constructor may already have set a color, and a
            /// value assigned here replaces it.
            /// </summary>
            public Eto.Drawing.Color Color
            {
                get { return m_divider.Color; }
                set { m_divider.Color = value;
                }
            }

            public LabelSeparator()
            {
                m_label = new Label();
                m_divider = new Divider();
                // Dividers have no color on Mac, making them invisible :(
                if (HostUtils.RunningOnOSX) m_divider.Color = Eto.Drawing.Colors.DarkGray;
                // The divider's StackLayoutItem has expand set to true, so it takes whatever width
                // the label leaves over. Centering aligns the line vertically with the text.
                this.Content = new StackLayout
                {
                    Orientation = Orientation.Horizontal,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Spacing = 2,
                    Items = { m_label, new StackLayoutItem(m_divider, true) }
                };
            }
        }

        /// <summary>
        /// The actual page content. The constructor builds all controls and the layout once, and
        /// OnActivate reloads them. OnApply checks IsValid before it writes anything, and OnCancel
        /// changes nothing, so the next activation reloads the stored values.
        /// </summary>
        private class EtoOptionsPageControl : RhinoScrollableDialogPanel
        {
            // build
            private int STD_TBX_WIDTH = 400;
            /// <summary>
            /// Each section gets its own vertical block in the layout, and those blocks do not
            /// share column widths. The fixed label width keeps the input column lined up from one
            /// section to the next.
            /// </summary>
            private int LBL_WIDTH = 200;

            /// <summary>
            /// Indents each section's rows 10 units from the left and 5 from the top.
            /// STD_SPC_PADDING puts 20 units above every section heading after the first and 10
            /// below it.
            /// </summary>
            private Padding SEC_PADDING = new Padding(10, 5, 0, 0);
            private Padding STD_SPC_PADDING = new Padding(0, 20, 0, 10);

            /// <summary>
            /// One list instance backs every layer combo box. OnActivate clears and refills it,
            /// then assigns it to each control.
            /// </summary>
            private List<Layer> document_layers = new List<Layer>();
            /// <summary>
            /// Holds only style names, not style objects, so the style combo boxes show the strings
            /// directly and need no text binding.
            /// </summary>
            private List<string> document_dimension_styles = new List<string>();

            // file locations
            FilePicker fpTemplateFilePath;

            // target unit settings
            NumericStepper nstContourIncrementMajor;
            NumericStepper nstContourIncrementMinor;
            /// <summary>
            /// Lists the UnitSystem enum members. OnApply reads the selected key and parses it back
            /// into the enum.
            /// </summary>
            EnumDropDown<UnitSystem> ddlContourLabelTargetUnit;
            NumericStepper nstContourLabelTargetUnitLinearResolution;

            // tin settings
            NumericStepper nstContourSmoothingSteps;
            NumericStepper nstPolylineConvertMinLength;
            NumericStepper nstPolylineConvertMaxLength;

            // layers
            ComboBox cbxGeneratedCutLayer;
            ComboBox cbxGeneratedFillLayer;
            ComboBox cbxBoundaryLayer;
            ComboBox cbxInnerBoundaryLayer;
            ComboBox cbxInnerSurfaceLayer;
            ComboBox cbxBatterTopLayer;
            ComboBox cbxBatterToeLayer;
            ComboBox cbxLabelGuideLayer;
            ComboBox cbxControlLayer;
            ComboBox cbxSeamLayer;
            ComboBox cbxTrimLayer;
            ComboBox cbxMassLayer;
            ComboBox cbxPaintLayer;
            ComboBox cbxExistingTINLayer;
            ComboBox cbxExistingTINOffLayer;
            ComboBox cbxGeneratedTinLayer;
            ComboBox cbxGeneratedContourMinorLayer;
            ComboBox cbxGeneratedContourMajorLayer;
            ComboBox cbxGeneratedContourMinor2dLayer;
            ComboBox cbxGeneratedContourMinor2dLabelLayer;
            ComboBox cbxGeneratedContourMajor2dLayer;
            ComboBox cbxGeneratedContourMajor2dLabelLayer;
            ComboBox cbxGeneratedBatterTop2dLayer;
            ComboBox cbxGeneratedBatterToe2dLayer;
            ComboBox cbxGradeAnnotationLayer;

            // styles
            ComboBox cbxSpotLevelStyleName;
            ComboBox cbxSpotGradeStyleName;
            ComboBox cbxP2PGradeStyleName;
            ComboBox cbxContourLabelStyleName;

            public EtoOptionsPageControl()
                : base(RhinoLayout.PaddingType.Small)
            {
                // Read here only to put the model unit system into the increment tooltips. Those
                // tooltips are fixed when the panel is built and do not follow later changes to
                // the document's units.
                RhinoDoc doc = RhinoDoc.ActiveDoc;

                // document settings
                fpTemplateFilePath = new FilePicker() { Width = STD_TBX_WIDTH };
                // The increments range from -10000 to 10000 with no decimals, and OnApply stores
                // them as ints. Their starting values come from the plug-in's defaults, but
                // OnActivate overwrites them with the stored settings.
                nstContourIncrementMajor = new NumericStepper() { Value = SettingDefaultValues.CONTOUR_INCREMENT_MAJOR_DEFAULT, Width = 100, MinValue = -10000, MaxValue = 10000, DecimalPlaces = 0 };
                nstContourIncrementMinor = new NumericStepper() { Value = SettingDefaultValues.CONTOUR_INCREMENT_MINOR_DEFAULT, Width = 100, MinValue = -10000, MaxValue = 10000, DecimalPlaces = 0 };
                ddlContourLabelTargetUnit = new EnumDropDown<UnitSystem>() { Width = STD_TBX_WIDTH };
                // Allowed range is 0 to 5. OnApply casts the value to int before storing it.
                nstContourLabelTargetUnitLinearResolution = new NumericStepper() { Value = 0, Width = 100, MinValue = 0, MaxValue = 5 };
                // Range 0 to 200. The label's tooltip shows 0 as no smoothing and 200 as the
                // maximum.
                nstContourSmoothingSteps = new NumericStepper() { Value = 0, Width = 100, MinValue = 0, MaxValue = 200 };
                // The minimum and maximum curve division steppers share the range 1 to 10000.
                // Nothing here checks that the minimum is below the maximum; IsValid tests only
                // the contour increments.
                nstPolylineConvertMinLength = new NumericStepper() { Value = 0, Width = 100, MinValue = 1, MaxValue = 10000 };
                nstPolylineConvertMaxLength = new NumericStepper() { Value = 0, Width = 100, MinValue = 1, MaxValue = 10000 };

                // Each layer combo box shows a layer by its FullPath. The Text that OnApply saves
                // is therefore that path, or whatever the user typed into the box.
                cbxGeneratedCutLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxGeneratedFillLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxInnerSurfaceLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxGeneratedBatterTop2dLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxGeneratedBatterToe2dLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxBoundaryLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxInnerBoundaryLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxControlLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxSeamLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxTrimLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxBatterTopLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxBatterToeLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxLabelGuideLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxGeneratedTinLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxGeneratedContourMinorLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxGeneratedContourMinor2dLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxGeneratedContourMinor2dLabelLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxGeneratedContourMajorLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxGeneratedContourMajor2dLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxGeneratedContourMajor2dLabelLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxExistingTINLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxExistingTINOffLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxMassLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxGradeAnnotationLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };
                cbxPaintLayer = new ComboBox() { Width = STD_TBX_WIDTH, ItemTextBinding = Binding.Property<Layer, string>(r => $"{r.FullPath}") };

                // These combo boxes get a plain list of style names, so no item text binding is
                // needed.
                cbxContourLabelStyleName = new ComboBox() { Width = STD_TBX_WIDTH };
                cbxSpotGradeStyleName = new ComboBox() { Width = STD_TBX_WIDTH };
                cbxP2PGradeStyleName = new ComboBox() { Width = STD_TBX_WIDTH };
                cbxSpotLevelStyleName = new ComboBox() { Width = STD_TBX_WIDTH };

                // Both steppers share one handler, because changing either value can flip the
                // minor-below-major check.
                nstContourIncrementMajor.ValueChanged += NstContourIncrement_ValueChanged;
                nstContourIncrementMinor.ValueChanged += NstContourIncrement_ValueChanged;

                // Adds 10 units of vertical spacing between rows and no horizontal gap between a
                // label and its control.
                var layout = new DynamicLayout { DefaultSpacing = new Eto.Drawing.Size(0, 10) };

                #region DOCUMENT TEMPLATE FILE - section
                layout.Add(new LabelSeparator { Text = Strings.DocumentTemplateSettings, Padding = new Padding(0, 10, 0, 10) });
                // The assignment also sets this panel's own Padding to SEC_PADDING, and its result
                // is used as the padding of the new vertical block.
                layout.BeginVertical(padding: base.Padding = SEC_PADDING);
                layout.AddRow
                (
                    new Label { Text = Strings.TemplateFilePath, ToolTip = Strings.TemplateFilePathTip, Width = LBL_WIDTH},
                    fpTemplateFilePath
                );
                #endregion
                #region DOCUMENT STYLE - section
                // Closes the previous section's block and opens a new one, so the separator below
                // spans the full width and is not a cell in the earlier table.
                layout.EndBeginVertical();
                layout.Add(new LabelSeparator { Text = Strings.DocumentStyleSettings, Padding = STD_SPC_PADDING });
                layout.BeginVertical(padding: base.Padding = SEC_PADDING);

                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.LabelStyle },
                    cbxContourLabelStyleName
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.SpotGradeStyle },
                    cbxSpotGradeStyleName
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.P2PGradeStyle },
                    cbxP2PGradeStyleName
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.SpotLevelStyle },
                    cbxSpotLevelStyleName
                );
                #endregion
                #region CONTOUR SETTINGS - section
                layout.EndBeginVertical();
                layout.Add(new LabelSeparator { Text = Strings.DocumentContourSettings, Padding = STD_SPC_PADDING});
                layout.BeginVertical(padding: base.Padding = SEC_PADDING);

                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.LabelUnit },
                    ddlContourLabelTargetUnit
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.LabelLinearResolution },
                    nstContourLabelTargetUnitLinearResolution
                );

                // The tooltip names the unit the increment is entered in, taken from the document
                // that was active when the panel was built.
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.IncrementMajor, ToolTip = $"{Strings.ModelUnits} ({doc.ModelUnitSystem})" },
                    nstContourIncrementMajor
                );

                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.IncrementMinor, ToolTip = $"{Strings.ModelUnits} ({doc.ModelUnitSystem})" },
                    nstContourIncrementMinor
                );

                // The tooltip text is assembled from 0, a localized string and 200, marking the
                // ends of the stepper's range.
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.SmoothingSteps, ToolTip = $"0={Strings.NoSmoothingMaximum}=200" },
                    nstContourSmoothingSteps
                );
                #endregion
                #region MESH GENERATION - section
                layout.EndBeginVertical();
                layout.Add(new LabelSeparator { Text = Strings.MeshGenerationSettings, Padding = STD_SPC_PADDING });
                layout.BeginVertical(padding: base.Padding = SEC_PADDING);

                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.MinimumCurveDivision },
                    nstPolylineConvertMinLength
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.MaximumCurveDivision },
                    nstPolylineConvertMaxLength
                );
                #endregion
                #region LAYER SETTINGS - section
                layout.EndBeginVertical();
                layout.Add(new LabelSeparator { Text = Strings.DocumentLayerSettings, Padding = STD_SPC_PADDING });
                layout.BeginVertical(padding: base.Padding = SEC_PADDING);
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.GeneratedCutLayer },
                    cbxGeneratedCutLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.GeneratedFillLayer },
                    cbxGeneratedFillLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.InnerSurfaceLayer },
                    cbxInnerSurfaceLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.GeneratedBatterTop2dLayer },
                    cbxGeneratedBatterTop2dLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.GeneratedBatterToe2dLayer },
                    cbxGeneratedBatterToe2dLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.Boundary },
                    cbxBoundaryLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.Hole },
                    cbxInnerBoundaryLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.Control },
                    cbxControlLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.Seam },
                    cbxSeamLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.Trim },
                    cbxTrimLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.BatterTop },
                    cbxBatterTopLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.BatterToe },
                    cbxBatterToeLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.ContourLabelGuide },
                    cbxLabelGuideLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.ExistingTIN },
                    cbxExistingTINLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.DemolishedTIN },
                    cbxExistingTINOffLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.GeneratedTIN },
                    cbxGeneratedTinLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.GeneratedContourMinor },
                    cbxGeneratedContourMinorLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.GeneratedContourMinor2d },
                    cbxGeneratedContourMinor2dLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.GeneratedContourMinor2dLabel },
                    cbxGeneratedContourMinor2dLabelLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.GeneratedContourMajor },
                    cbxGeneratedContourMajorLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.GeneratedContourMajor2d },
                    cbxGeneratedContourMajor2dLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.GeneratedContourMajor2dLabel },
                    cbxGeneratedContourMajor2dLabelLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.Mass },
                    cbxMassLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.GradeAnnotationLayer },
                    cbxGradeAnnotationLayer
                );
                layout.AddRow
                (
                    new Label { Width = LBL_WIDTH, Text = Strings.Paint },
                    cbxPaintLayer
                );
                #endregion
                #region END - section
                layout.EndBeginVertical();
                // Adding null puts an empty row at the end that takes up the leftover height, so
                // the sections stay at the top of the scrollable panel.
                layout.Add(null);                
                // The layout becomes the scrollable panel's content only after every row is added.
                Content = layout;
                #endregion
            }

            /// <summary>
            /// Highlights both steppers in yellow while minor is not below major, and clears the
            /// highlight once it is. For example, major 5 and minor 1 clears it, and major 1 with
            /// minor 1 highlights both. It only colors the controls; blocking the save is IsValid's
            /// job.
            /// </summary>
            private void NstContourIncrement_ValueChanged(object sender, EventArgs e)
            {
                if (nstContourIncrementMinor.Value >= nstContourIncrementMajor.Value)
                {
                    nstContourIncrementMajor.BackgroundColor = Colors.Yellow;
                    nstContourIncrementMinor.BackgroundColor = Colors.Yellow;
                }
                else
                {
                    nstContourIncrementMajor.BackgroundColor = Colors.Transparent;
                    nstContourIncrementMinor.BackgroundColor = Colors.Transparent;                    
                }
            }

            /// <summary>
            /// Applies the same rule as the highlight handler: minor must be strictly less than
            /// major. For example, major 10 with minor 2 passes, and major 2 with minor 2 fails.
            /// OnApply saves nothing when this fails.
            /// </summary>
            public bool IsValid()
            {
                bool isValid =  true;

                if (nstContourIncrementMinor.Value >= nstContourIncrementMajor.Value)
                {
                    isValid = false;
                }

                return isValid;
            }

            /// <summary>
            /// The lists are rebuilt from the active document on every activation, so layers and
            /// styles added since the last visit show up. Items marked deleted are skipped. Leaving
            /// the page (active false) reloads nothing, so the edits are kept. This always returns
            /// true.
            /// </summary>
            public bool OnActivate(bool active)
            {
                // On deactivation the controls are left as they are, so unsaved edits survive
                // switching to another page and back.
                if (!active) return true;

                // add layers
                PersistentSettings ps = CalviViaPlugIn.Instance.Settings;
                RhinoDoc doc = RhinoDoc.ActiveDoc;
                // Clearing before refilling keeps layers from the previous activation from showing
                // up twice.
                this.document_layers.Clear();
                foreach (var layer in doc.Layers)
                {
                    if (!layer.IsDeleted)
                    {
                        this.document_layers.Add(layer);
                    }
                }
                this.document_dimension_styles.Clear();
                // Only the names of non-deleted dimension styles are collected, and the style
                // combo boxes show these strings.
                foreach (var styleName in doc.DimStyles)
                {
                    if (!styleName.IsDeleted)
                    {
                        this.document_dimension_styles.Add(styleName.Name);
                    }
                }

                // The same list is assigned to every layer combo box, so all of them offer the
                // same choices.
                this.cbxGeneratedCutLayer.DataStore = this.document_layers;
                this.cbxGeneratedFillLayer.DataStore = this.document_layers;
                this.cbxInnerSurfaceLayer.DataStore = this.document_layers;
                this.cbxGeneratedBatterTop2dLayer.DataStore = this.document_layers;
                this.cbxGeneratedBatterToe2dLayer.DataStore = this.document_layers;
                this.cbxBoundaryLayer.DataStore = this.document_layers;
                this.cbxInnerBoundaryLayer.DataStore = this.document_layers;
                this.cbxControlLayer.DataStore = this.document_layers;
                this.cbxSeamLayer.DataStore = this.document_layers;
                this.cbxTrimLayer.DataStore = this.document_layers;
                this.cbxBatterTopLayer.DataStore = this.document_layers;
                this.cbxBatterToeLayer.DataStore = this.document_layers;
                this.cbxLabelGuideLayer.DataStore = this.document_layers;
                this.cbxGeneratedTinLayer.DataStore = this.document_layers;
                this.cbxGeneratedContourMinorLayer.DataStore = this.document_layers;
                this.cbxGeneratedContourMinor2dLayer.DataStore = this.document_layers;
                this.cbxGeneratedContourMinor2dLabelLayer.DataStore = this.document_layers;
                this.cbxGeneratedContourMajorLayer.DataStore = this.document_layers;
                this.cbxGeneratedContourMajor2dLayer.DataStore = this.document_layers;
                this.cbxGeneratedContourMajor2dLabelLayer.DataStore = this.document_layers;
                this.cbxExistingTINLayer.DataStore = this.document_layers;
                this.cbxExistingTINOffLayer.DataStore = this.document_layers;
                this.cbxMassLayer.DataStore = this.document_layers;
                this.cbxGradeAnnotationLayer.DataStore = this.document_layers;
                this.cbxPaintLayer.DataStore = this.document_layers;

                // The four style combo boxes share the name list in the same way.
                this.cbxContourLabelStyleName.DataStore = this.document_dimension_styles;
                this.cbxSpotGradeStyleName.DataStore = this.document_dimension_styles;
                this.cbxP2PGradeStyleName.DataStore = this.document_dimension_styles;
                this.cbxSpotLevelStyleName.DataStore = this.document_dimension_styles;


                // Stored values are loaded after the data stores are assigned. A stored name shows
                // as the box's text even when no matching layer or style exists, because these
                // combo boxes accept free text.
                this.ddlContourLabelTargetUnit.SelectedValue = ps.GetTargetUnits();
                this.cbxGeneratedCutLayer.Text = ps.GetGeneratedCutVolumeLayerName();
                this.cbxGeneratedFillLayer.Text = ps.GetGeneratedFillVolumeLayerName();
                this.cbxInnerSurfaceLayer.Text = ps.GetInnerSurfaceLayerName();
                this.cbxGeneratedBatterTop2dLayer.Text = ps.GetGeneratedBatterTop2dLayerName();
                this.cbxGeneratedBatterToe2dLayer.Text = ps.GetGeneratedBatterToe2dLayerName();
                this.cbxBoundaryLayer.Text = ps.GetBoundaryLayerName();
                this.cbxInnerBoundaryLayer.Text = ps.GetInnerBoundaryLayerName();
                this.cbxControlLayer.Text = ps.GetControlLayerName();
                this.cbxSeamLayer.Text = ps.GetSeamLayerName();
                this.cbxTrimLayer.Text = ps.GetTrimLayerName();
                this.cbxBatterTopLayer.Text = ps.GetBatterTopLayerName();
                this.cbxBatterToeLayer.Text = ps.GetBatterToeLayerName();
                this.cbxLabelGuideLayer.Text = ps.GetContourLabelGuideLayerName();
                this.cbxGeneratedTinLayer.Text = ps.GetGeneratedTINLayerName();
                this.cbxGeneratedContourMinorLayer.Text = ps.GetGeneratedContourMinorLayerName();
                this.cbxGeneratedContourMinor2dLayer.Text = ps.GetGeneratedContourMinor2dLayerName();
                this.cbxGeneratedContourMinor2dLabelLayer.Text = ps.GetGeneratedContourMinor2dLabelLayerName();
                this.cbxGeneratedContourMajorLayer.Text = ps.GetGeneratedContourMajorLayerName();
                this.cbxGeneratedContourMajor2dLayer.Text = ps.GetGeneratedContourMajor2dLayerName();
                this.cbxGeneratedContourMajor2dLabelLayer.Text = ps.GetGeneratedContourMajor2dLabelLayerName();
                this.cbxExistingTINLayer.Text = ps.GetExistingTINLayerName();
                this.cbxExistingTINOffLayer.Text = ps.GetExistingTINOffLayerName();
                this.cbxMassLayer.Text = ps.GetMassLayerName();
                this.cbxGradeAnnotationLayer.Text = ps.GetGradeAnnotationLayerName();
                this.cbxPaintLayer.Text = ps.GetPaintLayerName();
                this.cbxContourLabelStyleName.Text = ps.GetContourStyleName();
                this.cbxSpotGradeStyleName.Text = ps.GetSpotGradeStyleName();
                this.cbxP2PGradeStyleName.Text = ps.GetP2PGradeStyleName();
                this.cbxSpotLevelStyleName.Text = ps.GetSpotLevelStyleName();



                // The numeric steppers are reloaded from the stored settings last. Changing the
                // increment values here also fires the shared handler, which updates the highlight
                // to match the stored pair.
                this.fpTemplateFilePath.FilePath = ps.GetTemplateFilePath();
                this.nstContourIncrementMajor.Value = ps.GetContourIncrementMajor();
                this.nstContourIncrementMinor.Value = ps.GetContourIncrementMinor();
                this.nstContourLabelTargetUnitLinearResolution.Value = ps.GetTargetUnitsLinearResolution();
                this.nstContourSmoothingSteps.Value = ps.GetContourSmoothingSteps();
                this.nstPolylineConvertMinLength.Value = ps.GetPolylineConvertMinLength();
                this.nstPolylineConvertMaxLength.Value = ps.GetPolylineConvertMaxLength();
                
                // Activation always reports success. Gaps in the document's layers or styles do
                // not stop the page from opening.
                return true;
            }

            /// <summary>
            /// Writes every control back to PersistentSettings, but only if IsValid passes. If it
            /// fails, nothing is written and false is returned, which the outer page passes on to
            /// the dialog.
            /// </summary>
            public bool OnApply()
            {
                if (this.IsValid())
                {
                    PersistentSettings ps = CalviViaPlugIn.Instance.Settings;

                    // Layer and style values are stored as the combo box text, which is the chosen
                    // layer's full path, the chosen style's name, or text the user typed.
                    ps.SetGeneratedCutVolumeLayerName(this.cbxGeneratedCutLayer.Text);
                    ps.SetGeneratedFillVolumeLayerName(this.cbxGeneratedFillLayer.Text);
                    ps.SetInnerSurfaceLayerName(this.cbxInnerSurfaceLayer.Text);
                    ps.SetGeneratedBatterTop2dLayerName(this.cbxGeneratedBatterTop2dLayer.Text);
                    ps.SetGeneratedBatterToe2dLayerName(this.cbxGeneratedBatterToe2dLayer.Text);
                    ps.SetBoundaryLayerName(this.cbxBoundaryLayer.Text);
                    ps.SetInnerBoundaryLayerName(this.cbxInnerBoundaryLayer.Text);
                    ps.SetControlLayerName(this.cbxControlLayer.Text);
                    ps.SetSeamLayerName(this.cbxSeamLayer.Text);
                    ps.SetTrimLayerName(this.cbxTrimLayer.Text);
                    ps.SetBatterTopLayerName(this.cbxBatterTopLayer.Text);
                    ps.SetBatterToeLayerName(this.cbxBatterToeLayer.Text);
                    ps.SetContourLabelGuideLayerName(this.cbxLabelGuideLayer.Text);
                    ps.SetGeneratedTINLayerName(this.cbxGeneratedTinLayer.Text);
                    ps.SetGeneratedContourMinorLayerName(this.cbxGeneratedContourMinorLayer.Text);
                    ps.SetGeneratedContourMinor2dLayerName(this.cbxGeneratedContourMinor2dLayer.Text);
                    ps.SetGeneratedContourMinor2dLabelLayerName(this.cbxGeneratedContourMinor2dLabelLayer.Text);
                    ps.SetGeneratedContourMajorLayerName(this.cbxGeneratedContourMajorLayer.Text);
                    ps.SetGeneratedContourMajor2dLayerName(this.cbxGeneratedContourMajor2dLayer.Text);
                    ps.SetGeneratedContourMajor2dLabelLayerName(this.cbxGeneratedContourMajor2dLabelLayer.Text);
                    ps.SetExistingTINLayerName(this.cbxExistingTINLayer.Text);
                    ps.SetExistingTINOffLayerName(this.cbxExistingTINOffLayer.Text);
                    ps.SetMassLayerName(this.cbxMassLayer.Text);
                    ps.SetGradeAnnotationLayerName(this.cbxGradeAnnotationLayer.Text);
                    ps.SetPaintLayerName(this.cbxPaintLayer.Text);
                    ps.SetContourStyleName(this.cbxContourLabelStyleName.Text);
                    ps.SetSpotGradeStyleName(this.cbxSpotGradeStyleName.Text);
                    ps.SetP2PGradeStyleName(this.cbxP2PGradeStyleName.Text);
                    ps.SetSpotLevelStyleName(this.cbxSpotLevelStyleName.Text);

                    ps.SetTemplateFilePath(this.fpTemplateFilePath.FilePath);
                    // The cast to int drops any fractional part. These steppers use no decimals or
                    // rely on Eto's default, so the values are normally whole already.
                    ps.SetContourIncrementMajor((int)this.nstContourIncrementMajor.Value);
                    ps.SetContourIncrementMinor((int)this.nstContourIncrementMinor.Value);
                    // The enum drop-down's selected key is parsed back into a UnitSystem value
                    // before it is stored.
                    ps.SetTargetUnits((UnitSystem) Enum.Parse(typeof(UnitSystem), this.ddlContourLabelTargetUnit.SelectedKey));
                    ps.SetTargetUnitsLinearResolution((int)this.nstContourLabelTargetUnitLinearResolution.Value);
                    ps.SetContourSmoothingSteps((int)this.nstContourSmoothingSteps.Value);
                    ps.SetPolylineConvertMinLength((int)this.nstPolylineConvertMinLength.Value);
                    ps.SetPolylineConvertMaxLength((int)this.nstPolylineConvertMaxLength.Value);

                    // Success tells the dialog that this page's values were written.
                    return true;
                }                
                else
                {
                    // guard incorrect user input.

                    return false;
                }
                
            }

            /// <summary>
            /// Nothing needs undoing here, because settings are only written in OnApply. The next
            /// activation reloads the controls from the stored values, which drops any edits that
            /// were not applied.
            /// </summary>
            public void OnCancel()
            {
                // nothing to do
            }
        }
    }
}
