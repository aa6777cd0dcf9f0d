/*
 * Adds a page to Rhino's options dialog for editing the plug-in's settings for each document: a
 * template file path, four dimension style names, contour label unit and resolution, contour
 * increments and smoothing, curve division lengths, and the names of many layers. The outer page
 * creates its Eto panel lazily and forwards the activate, apply and cancel callbacks to it,
 * answering with defaults until the panel exists. Each time the page is activated, the panel
 * rebuilds its layer and style lists from the active document and loads every control from the
 * stored settings. On apply it writes every control back in one pass, but only when the minor
 * contour increment is below the major one. Settings change nowhere else, so cancelling has
 * nothing to undo.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using System.Collections.Generic;
using Rhino.FileIO;
using System;
using Rhino.Input.Custom;
using TELSAZO.Grade.Extensions;
using System.Numerics;
using Rhino.Geometry.Collections;
using Newtonsoft.Json.Serialization;
using Curve = Rhino.Geometry.Curve;

namespace TELSAZO.Grade.Views
{
  /// <summary>
  /// Options page registered under the title passed to the base constructor. It holds at most one
  /// panel, created on the first read of PageControl, and each callback checks for that panel
  /// before forwarding to it.
  /// </summary>
  class EtoDocumentProperties : OptionsDialogPage
  {
    /// <summary>
    /// Null until PageControl is first read; every override below tests it before forwarding, so
    /// callbacks that arrive before the dialog asks for the control do nothing harmful.
    /// </summary>
    EtoOptionsPageControl m_page_control;

    public EtoDocumentProperties()
    : base("CalviVia")
    {

    }


    /// <summary>
    /// Before the panel exists there are no controls to refresh, so activation is simply allowed by
    /// returning true.
    /// </summary>
    public override bool OnActivate(bool active)
    {
      if (m_page_control is null)
        return true;

      return m_page_control.OnActivate(active);
    }

    /// <summary>
    /// With no panel there are no edits to save, and true lets the dialog close; otherwise the
    /// panel's answer decides, and false keeps the dialog open.
    /// </summary>
    public override bool OnApply()
    {
      if (m_page_control is null)
        return true;

      return m_page_control.OnApply();
    }

    /// <summary>
    /// Without a panel there is nothing to discard; otherwise the panel's own OnCancel runs.
    /// </summary>
    public override void OnCancel()
    {
      if (m_page_control is null)
        return;
      m_page_control.OnCancel();
    }

    // Must implement this function!
    public override object PageControl
    {
      // The ?? assignment builds the panel once and returns that same instance on later reads, so
      // the values held in its controls persist while the user switches between pages.
      get
      {
        // If you need a reference to the page control later on,
        // create a public field and store it there.
        return m_page_control ?? (m_page_control = new EtoOptionsPageControl());
      }
    }

    // Must implement this function!
    public override System.Drawing.Image PageImage => Data.AssemblyResource.appicon.ToBitmap();


    /// <summary>
    /// Section heading: a label followed by a horizontal divider that stretches across the
    /// remaining width. The panel below places one before each group of rows.
    /// </summary>
    class LabelSeparator : Panel
    {
      readonly Eto.Forms.Label m_label;
      readonly Divider m_divider;
      public string Text
      {
        get => m_label.Text;
        set => m_label.Text = value;
      }
      /// <summary>
      /// Reads and writes the divider's colour only; the label's text colour is not affected.
      /// </summary>
      public Color Color
      {
        get => m_divider.Color;
        set => m_divider.Color = value;
      }
      public LabelSeparator()
      {
        m_label = new Eto.Forms.Label();
        m_divider = new Divider();
        //https://github.com/mcneel/rhinocommon/blob/46ebfdd903228c3b315cc6abaeef84ab30edd5de/dotnet/ui/controls/separator/GroupBox.cs
        if (HostUtils.RunningOnOSX)
        {
          // On macOS the divider is set to dark grey; on other platforms it keeps the Divider's
          // default colour.
          m_divider.Color = Colors.DarkGray;
        }

        // The true on the divider's StackLayoutItem lets it expand into all the width the label
        // leaves. Centring the items vertically lines the divider up with the middle of the text.
        Content = new StackLayout
        {
          Orientation = Orientation.Horizontal,
          VerticalContentAlignment = Eto.Forms.VerticalAlignment.Center,
          Spacing = 2,
          Items =
          {
            m_label,
            new StackLayoutItem(m_divider, true)
          }
        };
      }

    }


    /// <summary>
    /// Scrollable panel that holds every settings control. The constructor only builds and lays out
    /// the controls with placeholder values. Real values arrive in OnActivate, and OnApply is the
    /// only place that writes settings back.
    /// </summary>
    class EtoOptionsPageControl : RhinoScrollableDialogPanel
    {
      /// <summary>
      /// Pixel width shared by the file picker, the unit drop-down and every combo box, so the
      /// input column has one width.
      /// </summary>
      readonly int STD_TBX_WIDTH = 400;
      /// <summary>
      /// Fixed label width keeps every row's input starting at the same horizontal position across
      /// all sections.
      /// </summary>
      readonly int LBL_WIDTH = 200;
      /// <summary>
      /// Eto Padding is left, top, right, bottom, so each section body is indented 10 from the left
      /// and 5 from the top under its heading.
      /// </summary>
      readonly Eto.Drawing.Padding SEC_PADDING = new Eto.Drawing.Padding(10, 5, 0, 0);
      /// <summary>
      /// Spacing around every heading after the first: 20 above and 10 below. The first heading
      /// sets its own 10 above and below.
      /// </summary>
      readonly Eto.Drawing.Padding STD_SPC_PADDING = new Eto.Drawing.Padding(0, 20, 0, 10);
      /// <summary>
      /// One list shared as DataStore by all layer combo boxes. OnActivate clears and refills this
      /// same instance with the active document's non-deleted layers.
      /// </summary>
      List<Rhino.DocObjects.Layer> document_layers = new List<Rhino.DocObjects.Layer>();
      /// <summary>
      /// Names, not objects, of the document's non-deleted dimension styles, shared by the four
      /// style combo boxes.
      /// </summary>
      List<string> document_dimension_styles = new List<string>();

      Eto.Forms.FilePicker fpTemplateFilePath;
      Eto.Forms.NumericStepper nstContourIncrementMajor, nstContourIncrementMinor;
      Eto.Forms.EnumDropDown<Rhino.UnitSystem> ddlContourLabelTargetUnit;
      Eto.Forms.NumericStepper nstContourLabelTargetUnitLinearResolution;
      Eto.Forms.NumericStepper nstContourSmoothingSteps;
      Eto.Forms.NumericStepper nstPolylineConvertMinLength, nstPolylineConvertMaxLength;
      /// <summary>
      /// Layer pickers. Items are shown by full path, but only each box's Text is loaded and saved,
      /// so a name typed by hand is kept even if it matches no layer.
      /// </summary>
      Eto.Forms.ComboBox cbxGeneratedCutLayer;
      Eto.Forms.ComboBox cbxGeneratedFillLayer;
      Eto.Forms.ComboBox cbxBoundaryLayer;
      Eto.Forms.ComboBox cbxInnerBoundaryLayer;
      Eto.Forms.ComboBox cbxInnerSurfaceLayer;
      Eto.Forms.ComboBox cbxBatterTopLayer;
      Eto.Forms.ComboBox cbxBatterToeLayer;
      Eto.Forms.ComboBox cbxLabelGuideLayer;
      Eto.Forms.ComboBox cbxControlLayer;
      Eto.Forms.ComboBox cbxSeamLayer;
      Eto.Forms.ComboBox cbxTrimLayer;
      Eto.Forms.ComboBox cbxMassLayer;
      Eto.Forms.ComboBox cbxPaintLayer;
      Eto.Forms.ComboBox cbxExistingTINLayer;
      Eto.Forms.ComboBox cbxExistingTINOffLayer;
      Eto.Forms.ComboBox cbxGeneratedTinLayer;
      Eto.Forms.ComboBox cbxGeneratedContourMinorLayer;
      Eto.Forms.ComboBox cbxGeneratedContourMajorLayer;
      Eto.Forms.ComboBox cbxGeneratedContourMinor2dLayer;
      Eto.Forms.ComboBox cbxGeneratedContourMinor2dLabelLayer;
      Eto.Forms.ComboBox cbxGeneratedContourMajor2dLayer;
      Eto.Forms.ComboBox cbxGeneratedContourMajor2dLabelLayer;
      Eto.Forms.ComboBox cbxGeneratedBatterTop2dLayer;
      Eto.Forms.ComboBox cbxGeneratedBatterToe2dLayer;
      Eto.Forms.ComboBox cbxGradeAnnotationLayer;
      /// <summary>
      /// Style pickers hold plain strings, so unlike the layer pickers they need no item text
      /// binding.
      /// </summary>
      Eto.Forms.ComboBox cbxSpotLevelStyleName;
      Eto.Forms.ComboBox cbxSpotGradeStyleName;
      Eto.Forms.ComboBox cbxP2PGradeStyleName;
      Eto.Forms.ComboBox cbxContourLabelStyleName;
      /// <summary>
      /// The active document is used here only for the unit-system text in two tooltips. That text
      /// is fixed when the panel is built, and OnActivate does not update it.
      /// </summary>
      public EtoOptionsPageControl() : base(PaddingType.Standard)
      {
        RhinoDoc doc = RhinoDoc.ActiveDoc;

        fpTemplateFilePath = new Eto.Forms.FilePicker
        {
          Width = STD_TBX_WIDTH
        };
        // Major and minor increments accept whole numbers from -10000 to 10000 and start from the
        // plug-in defaults. The order between the two is checked only by the ValueChanged handler
        // and IsValid.
        nstContourIncrementMajor = new Eto.Forms.NumericStepper
        {
          Value = SettingDefaultValues.CONTOUR_INCREMENT_MAJOR_DEFAULT,
          Width = 100,
          MinValue = -10000,
          MaxValue = 10000,
          DecimalPlaces = 0,
        };
        nstContourIncrementMinor = new Eto.Forms.NumericStepper
        {
          Value = SettingDefaultValues.CONTOUR_INCREMENT_MINOR_DEFAULT,
          Width = 100,
          MinValue = -10000,
          MaxValue = 10000,
          DecimalPlaces = 0,
        };
        // Lists every UnitSystem value. OnActivate selects the stored value, and OnApply parses
        // the selected key back into a UnitSystem.
        ddlContourLabelTargetUnit = new Eto.Forms.EnumDropDown<Rhino.UnitSystem>
        {
          Width = STD_TBX_WIDTH
        };
        // Resolution for labels in the target unit, limited to 0 through 5. The starting 0 is
        // replaced on activation.
        nstContourLabelTargetUnitLinearResolution = new Eto.Forms.NumericStepper
        {
          Value = 0,
          Width = 100,
          MinValue = 0,
          MaxValue = 5,
        };
        // Smoothing steps range from 0 to 200, the same range the tooltip on its label shows.
        nstContourSmoothingSteps = new Eto.Forms.NumericStepper
        {
          Value = 0,
          Width = 100,
          MinValue = 0,
          MaxValue = 200,
        };
        // Both curve division lengths range from 1 to 10000. Values are loaded on activation and
        // saved as integers on apply.
        nstPolylineConvertMinLength = new Eto.Forms.NumericStepper
        {
          Value = 0,
          Width = 100,
          MinValue = 1,
          MaxValue = 10000,
        };
        nstPolylineConvertMaxLength = new Eto.Forms.NumericStepper
        {
          Value = 0,
          Width = 100,
          MinValue = 1,
          MaxValue = 10000,
        };
        // Every layer combo uses this same binding: items are Layer objects and their text is the
        // layer's FullPath, so nested layers appear with their parent names.
        cbxGeneratedCutLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxGeneratedFillLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxInnerSurfaceLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxGeneratedBatterTop2dLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath }")
        };
        cbxGeneratedBatterToe2dLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxBoundaryLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxInnerBoundaryLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxControlLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxSeamLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxTrimLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxBatterTopLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxBatterToeLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxLabelGuideLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxGeneratedTinLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxGeneratedContourMinorLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxGeneratedContourMinor2dLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxGeneratedContourMinor2dLabelLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxGeneratedContourMajorLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxGeneratedContourMajor2dLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxGeneratedContourMajor2dLabelLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxExistingTINLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxExistingTINOffLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxMassLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxGradeAnnotationLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        cbxPaintLayer = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH,
          ItemTextBinding = Eto.Forms.Binding.Property<Rhino.DocObjects.Layer, string>(r => $"{r.FullPath}")
        };
        // Style combos get their string items from document_dimension_styles and display them as
        // they are.
        cbxContourLabelStyleName = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH
        };
        cbxSpotGradeStyleName = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH
        };
        cbxP2PGradeStyleName = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH
        };
        cbxSpotLevelStyleName = new Eto.Forms.ComboBox
        {
          Width = STD_TBX_WIDTH
        };

        // Event handlers
        nstContourIncrementMajor.ValueChanged += NstContourIncrement_ValueChanged;
        // Both steppers share one handler because the highlight depends on the pair of values, not
        // on which stepper changed.
        nstContourIncrementMinor.ValueChanged += NstContourIncrement_ValueChanged;

        // Layout controls on the page using a DynamicLayout
        var layout = new DynamicLayout { DefaultSpacing = new Size(0, 10) };

        // The first heading sets its own 10 above and below instead of STD_SPC_PADDING, because
        // nothing sits above it.
        layout.Add(new LabelSeparator { Text = Language.Strings.DocumentTemplateSettings, Padding = new Eto.Drawing.Padding(0, 10, 0, 10) });
        layout.BeginVertical(Padding = SEC_PADDING);
        // Each AddRow pairs a fixed-width label with its input. Labels that carry a ToolTip show
        // extra detail on hover.
        layout.AddRow(
          new Eto.Forms.Label { Text = Language.Strings.TemplateFilePath, ToolTip = Language.Strings.TemplateFilePathTip, Width = LBL_WIDTH },
          fpTemplateFilePath
        );
        // Closes the current vertical group and starts a new one for the next section.
        layout.EndBeginVertical();

        layout.Add(new LabelSeparator { Text = Language.Strings.DocumentStyleSettings, Padding = STD_SPC_PADDING });
        layout.BeginVertical(Padding = SEC_PADDING);
        // Style rows: each combo's text is a dimension style name that is saved as typed or
        // picked.
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.LabelStyle },
          cbxContourLabelStyleName);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.SpotGradeStyle },
          cbxSpotGradeStyleName);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.P2PGradeStyle },
          cbxP2PGradeStyleName);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.SpotLevelStyle },
          cbxSpotLevelStyleName);

        layout.EndBeginVertical();

        // Contour section: label unit and resolution, the two increments, and smoothing.
        layout.Add(new LabelSeparator { Text = Language.Strings.DocumentContourSettings, Padding = STD_SPC_PADDING });
        layout.BeginVertical(Padding = SEC_PADDING);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.LabelUnit },
          ddlContourLabelTargetUnit);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.LabelLinearResolution },
          nstContourLabelTargetUnitLinearResolution);

        // The tooltip names the document's model unit system, as read when the panel was built,
        // because the increments are entered in model units.
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.IncrementMajor, ToolTip = $"{Language.Strings.ModelUnits} ({doc.ModelUnitSystem})" },
          nstContourIncrementMajor);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.IncrementMinor, ToolTip = $"{Language.Strings.ModelUnits} ({doc.ModelUnitSystem})" },
          nstContourIncrementMinor);
        // The tooltip text spans the allowed range from 0 to 200.
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.SmoothingSteps, ToolTip = "0=" + Language.Strings.NoSmoothingMaximum + "=200" },
          nstContourSmoothingSteps);
        layout.EndBeginVertical();

        layout.Add(new LabelSeparator { Text = Language.Strings.MeshGenerationSettings, Padding = STD_SPC_PADDING });
        layout.BeginVertical(Padding = SEC_PADDING);
        // Curve division lengths, shown under the mesh generation heading.
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.MinimumCurveDivision },
          nstPolylineConvertMinLength);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.MaximumCurveDivision },
          nstPolylineConvertMaxLength);
        layout.EndBeginVertical();

        layout.Add(new LabelSeparator { Text = Language.Strings.DocumentLayerSettings, Padding = STD_SPC_PADDING });
        layout.BeginVertical(Padding = SEC_PADDING);
        // Layer rows, in the same order as the loads in OnActivate and the saves in OnApply. Every
        // row's combo is bound to the shared document_layers list.
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.GeneratedCutLayer },
          cbxGeneratedCutLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.GeneratedFillLayer },
          cbxGeneratedFillLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.InnerSurfaceLayer },
          cbxInnerSurfaceLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.GeneratedBatterTop2dLayer },
          cbxGeneratedBatterTop2dLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.GeneratedBatterToe2dLayer },
          cbxGeneratedBatterToe2dLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.Boundary },
          cbxBoundaryLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.Hole },
          cbxInnerBoundaryLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.Control },
          cbxControlLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.Seam },
          cbxSeamLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.Trim },
          cbxTrimLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.BatterTop },
          cbxBatterTopLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.BatterToe },
          cbxBatterToeLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.ContourLabelGuide },
          cbxLabelGuideLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.ExistingTIN },
          cbxExistingTINLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.DemolishedTIN },
          cbxExistingTINOffLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.GeneratedTIN },
          cbxGeneratedTinLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.GeneratedContourMinor },
          cbxGeneratedContourMinorLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.GeneratedContourMinor2d },
          cbxGeneratedContourMinor2dLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.GeneratedContourMinor2dLabel },
          cbxGeneratedContourMinor2dLabelLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.GeneratedContourMajor },
          cbxGeneratedContourMajorLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.GeneratedContourMajor2d },
          cbxGeneratedContourMajor2dLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.GeneratedContourMajor2dLabel },
          cbxGeneratedContourMajor2dLabelLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.Mass },
          cbxMassLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.GradeAnnotationLayer },
          cbxGradeAnnotationLayer);
        layout.AddRow(
          new Eto.Forms.Label { Width = LBL_WIDTH, Text = Language.Strings.Paint },
          cbxPaintLayer);
        layout.EndBeginVertical();

        // Adding null leaves an empty cell that takes up spare height, so the rows stay packed at
        // the top when the page is taller than its content.
        layout.Add(null);
        Content = layout;
      }

      /// <summary>
      /// Colours both steppers yellow while minor is not strictly below major; for example, major 5
      /// with minor 5 or minor 10 turns them yellow, and minor 1 with major 5 sets them back to
      /// transparent. It only marks the controls; refusing the save is left to IsValid.
      /// </summary>
      void NstContourIncrement_ValueChanged(object sender, EventArgs e)
      {
        if (nstContourIncrementMinor.Value >= nstContourIncrementMajor.Value)
        {
          nstContourIncrementMajor.BackgroundColor = Eto.Drawing.Colors.Yellow;
          nstContourIncrementMinor.BackgroundColor = Eto.Drawing.Colors.Yellow;
        }
        else
        {
          nstContourIncrementMajor.BackgroundColor = Eto.Drawing.Colors.Transparent;
          nstContourIncrementMinor.BackgroundColor = Eto.Drawing.Colors.Transparent;
        }
      }

      /// <summary>
      /// Same rule as the highlight and the only check made: valid only when minor &lt; major.
      /// Major 5 with minor 1 passes; major 5 with minor 5 fails, and so do equal negative values.
      /// </summary>
      public bool IsValid()
      {
        bool is_valid = true;

        if (nstContourIncrementMinor.Value >= nstContourIncrementMajor.Value)
        {
          is_valid = false;
        }

        return is_valid;
      }

      /// <summary>
      /// On activation the layer and style lists are refreshed from the active document, and then
      /// every control is filled from the stored settings; leaving the page keeps the edits. The
      /// method always returns true.
      /// </summary>
      public bool OnActivate(bool active)
      {
        if (!active)
          return true;

        // Settings come from the plug-in's settings dictionary for the document, and the layer and
        // style lists from RhinoDoc.ActiveDoc, so both reflect the document that is active when
        // the page opens.
        ArchivableDictionary doc_settings = CalviViaPlugIn.Instance.DocumentSettings;
        RhinoDoc doc = RhinoDoc.ActiveDoc;

        // List of the active layers
        document_layers.Clear();
        // Deleted layers are skipped so they never appear as choices.
        foreach (Layer layer in doc.Layers)
        {
          if (!layer.IsDeleted)
          {
            document_layers.Add(layer);
          }
        }

        // List of the dimension styles
        document_dimension_styles.Clear();
        // Deleted dimension styles are skipped in the same way; only their names are kept.
        foreach (DimensionStyle dimension_style in doc.DimStyles)
        {
          if (!dimension_style.IsDeleted)
          {
            document_dimension_styles.Add(dimension_style.Name);
          }
        }

        // Update the comboboxes
        cbxGeneratedCutLayer.DataStore = document_layers;
        // A plain List raises no change notifications, so assigning it again after the in-place
        // refill is how each combo picks up the new contents.
        cbxGeneratedFillLayer.DataStore = document_layers;
        cbxInnerSurfaceLayer.DataStore = document_layers;
        cbxGeneratedBatterTop2dLayer.DataStore = document_layers;
        cbxGeneratedBatterToe2dLayer.DataStore = document_layers;
        cbxBoundaryLayer.DataStore = document_layers;
        cbxInnerBoundaryLayer.DataStore = document_layers;
        cbxControlLayer.DataStore = document_layers;
        cbxSeamLayer.DataStore = document_layers;
        cbxTrimLayer.DataStore = document_layers;
        cbxBatterTopLayer.DataStore = document_layers;
        cbxBatterToeLayer.DataStore = document_layers;
        cbxLabelGuideLayer.DataStore = document_layers;
        cbxGeneratedTinLayer.DataStore = document_layers;
        cbxGeneratedContourMinorLayer.DataStore = document_layers;
        cbxGeneratedContourMinor2dLayer.DataStore = document_layers;
        cbxGeneratedContourMinor2dLabelLayer.DataStore = document_layers;
        cbxGeneratedContourMajorLayer.DataStore = document_layers;
        cbxGeneratedContourMajor2dLayer.DataStore = document_layers;
        cbxGeneratedContourMajor2dLabelLayer.DataStore = document_layers;
        cbxExistingTINLayer.DataStore = document_layers;
        cbxExistingTINOffLayer.DataStore = document_layers;
        cbxMassLayer.DataStore = document_layers;
        cbxGradeAnnotationLayer.DataStore = document_layers;
        cbxInnerSurfaceLayer.DataStore = document_layers;
        cbxPaintLayer.DataStore = document_layers;

        // The four style pickers share the refreshed list of style names.
        cbxContourLabelStyleName.DataStore = document_dimension_styles;
        cbxSpotGradeStyleName.DataStore = document_dimension_styles;
        cbxP2PGradeStyleName.DataStore = document_dimension_styles;
        cbxSpotLevelStyleName.DataStore = document_dimension_styles;

        // Update the display values
        ddlContourLabelTargetUnit.SelectedValue = doc_settings.GetTargetUnits();
        // Text is set directly rather than by selecting an item, so a stored name still shows even
        // if no layer or style with that name exists now.
        cbxGeneratedCutLayer.Text = doc_settings.GetGeneratedCutVolumeLayerName();
        cbxGeneratedFillLayer.Text = doc_settings.GetGeneratedFillVolumeLayerName();
        cbxInnerSurfaceLayer.Text = doc_settings.GetInnerSurfaceLayerName();
        cbxGeneratedBatterTop2dLayer.Text = doc_settings.GetGeneratedBatterTop2dLayerName();
        cbxGeneratedBatterToe2dLayer.Text = doc_settings.GetGeneratedBatterToe2dLayerName();
        cbxBoundaryLayer.Text = doc_settings.GetBoundaryLayerName();
        cbxInnerBoundaryLayer.Text = doc_settings.GetInnerBoundaryLayerName();
        cbxControlLayer.Text = doc_settings.GetControlLayerName();
        cbxSeamLayer.Text = doc_settings.GetSeamLayerName();
        cbxTrimLayer.Text = doc_settings.GetTrimLayerName();
        cbxBatterTopLayer.Text = doc_settings.GetBatterTopLayerName();
        cbxBatterToeLayer.Text = doc_settings.GetBatterToeLayerName();
        cbxLabelGuideLayer.Text = doc_settings.GetContourLabelGuideLayerName();
        cbxGeneratedTinLayer.Text = doc_settings.GetGeneratedTINLayerName();
        cbxGeneratedContourMinorLayer.Text = doc_settings.GetGeneratedContourMinorLayerName();
        cbxGeneratedContourMinor2dLayer.Text = doc_settings.GetGeneratedContourMinor2dLayerName();
        cbxGeneratedContourMinor2dLabelLayer.Text = doc_settings.GetGeneratedContourMinor2dLabelLayerName();
        cbxGeneratedContourMajorLayer.Text = doc_settings.GetGeneratedContourMajorLayerName();
        cbxGeneratedContourMajor2dLayer.Text = doc_settings.GetGeneratedContourMajor2dLayerName();
        cbxGeneratedContourMajor2dLabelLayer.Text = doc_settings.GetGeneratedContourMajor2dLabelLayerName();
        cbxExistingTINLayer.Text = doc_settings.GetExistingTINLayerName();
        cbxExistingTINOffLayer.Text = doc_settings.GetExistingTINOffLayerName();
        cbxMassLayer.Text = doc_settings.GetMassLayerName();
        cbxGradeAnnotationLayer.Text = doc_settings.GetGradeAnnotationLayerName();
        cbxInnerSurfaceLayer.Text = doc_settings.GetInnerSurfaceLayerName();
        cbxPaintLayer.Text = doc_settings.GetPaintLayerName();
        cbxContourLabelStyleName.Text = doc_settings.GetContourStyleName();
        cbxSpotGradeStyleName.Text = doc_settings.GetSpotGradeStyleName();
        cbxP2PGradeStyleName.Text = doc_settings.GetP2PGradeStyleName();
        cbxSpotLevelStyleName.Text = doc_settings.GetSpotLevelStyleName();
        // The template path is shown as stored; it is not checked against the file system here.
        fpTemplateFilePath.FilePath = doc_settings.GetTemplateFilePath();
        nstContourIncrementMajor.Value = doc_settings.GetContourIncrementMajor();
        nstContourIncrementMinor.Value = doc_settings.GetContourIncrementMinor();
        nstContourLabelTargetUnitLinearResolution.Value = doc_settings.GetTargetUnitsLinearResolution();
        nstContourSmoothingSteps.Value = doc_settings.GetContourSmoothingSteps();
        nstPolylineConvertMinLength.Value = doc_settings.GetPolylineConvertMinLength();
        nstPolylineConvertMaxLength.Value = doc_settings.GetPolylineConvertMaxLength();

        return true;
      }

      /// <summary>
      /// All or nothing: if IsValid fails, no setting is written and false keeps the dialog open.
      /// Otherwise every control is saved in one pass.
      /// </summary>
      public bool OnApply()
      {
        if (IsValid())
        {
          // The setters write into the plug-in's settings dictionary only; this method does not
          // create or change the document's layers or styles.
          ArchivableDictionary doc_settings = CalviViaPlugIn.Instance.DocumentSettings;

          // Layer names are saved from each box's Text, which holds the picked layer's full path
          // or whatever was typed.
          doc_settings.SetGeneratedCutVolumeLayerName(cbxGeneratedCutLayer.Text);
          doc_settings.SetGeneratedFillVolumeLayerName(cbxGeneratedFillLayer.Text);
          doc_settings.SetInnerSurfaceLayerName(cbxInnerSurfaceLayer.Text);
          doc_settings.SetGeneratedBatterTop2dLayerName(cbxGeneratedBatterTop2dLayer.Text);
          doc_settings.SetGeneratedBatterToe2dLayerName(cbxGeneratedBatterToe2dLayer.Text);
          doc_settings.SetBoundaryLayerName(cbxBoundaryLayer.Text);
          doc_settings.SetInnerBoundaryLayerName(cbxInnerBoundaryLayer.Text);
          doc_settings.SetControlLayerName(cbxControlLayer.Text);
          doc_settings.SetSeamLayerName(cbxSeamLayer.Text);
          doc_settings.SetTrimLayerName(cbxTrimLayer.Text);
          doc_settings.SetBatterTopLayerName(cbxBatterTopLayer.Text);
          doc_settings.SetBatterToeLayerName(cbxBatterToeLayer.Text);
          doc_settings.SetContourLabelGuideLayerName(cbxLabelGuideLayer.Text);
          doc_settings.SetGeneratedTINLayerName(cbxGeneratedTinLayer.Text);
          doc_settings.SetGeneratedContourMinorLayerName(cbxGeneratedContourMinorLayer.Text);
          doc_settings.SetGeneratedContourMinor2dLayerName(cbxGeneratedContourMinor2dLayer.Text);
          doc_settings.SetGeneratedContourMinor2dLabelLayerName(cbxGeneratedContourMinor2dLabelLayer.Text);
          doc_settings.SetGeneratedContourMajorLayerName (cbxGeneratedContourMajorLayer.Text);
          doc_settings.SetGeneratedContourMajor2dLayerName (cbxGeneratedContourMajor2dLayer.Text);
          doc_settings.SetGeneratedContourMajor2dLabelLayerName (cbxGeneratedContourMajor2dLabelLayer.Text);
          doc_settings.SetExistingTINLayerName(cbxExistingTINLayer.Text);
          doc_settings.SetExistingTINOffLayerName(cbxExistingTINOffLayer.Text);
          doc_settings.SetMassLayerName (cbxMassLayer.Text);
          doc_settings.SetGradeAnnotationLayerName(cbxGradeAnnotationLayer.Text);
          doc_settings.SetInnerSurfaceLayerName(cbxInnerSurfaceLayer.Text);
          doc_settings.SetPaintLayerName(cbxPaintLayer.Text);
          // Style names are saved from the combo text in the same way as the layer names.
          doc_settings.SetContourStyleName(cbxContourLabelStyleName.Text);
          doc_settings.SetSpotGradeStyleName(cbxSpotGradeStyleName.Text);
          doc_settings.SetP2PGradeStyleName(cbxP2PGradeStyleName.Text);
          doc_settings.SetSpotLevelStyleName(cbxSpotLevelStyleName.Text);
          // The file picker's path is stored as it stands.
          doc_settings.SetTemplateFilePath(fpTemplateFilePath.FilePath);
          // The increments are stored as whole numbers, which is all their steppers hold, so
          // the values IsValid checked are the values stored.
          doc_settings.SetContourIncrementMajor((int)nstContourIncrementMajor.Value);
          doc_settings.SetContourIncrementMinor((int)nstContourIncrementMinor.Value);
          // The drop-down's SelectedKey string is turned back into a UnitSystem with Enum.Parse,
          // which throws if the key is null or matches no UnitSystem member.
          doc_settings.SetTargetUnits((UnitSystem)System.Enum.Parse(typeof(UnitSystem), ddlContourLabelTargetUnit.SelectedKey));
          // The (int) cast drops any fractional part of the stepper's double value before storing
          // it.
          doc_settings.SetTargetUnitsLinearResolution((int)nstContourLabelTargetUnitLinearResolution.Value);
          doc_settings.SetContourSmoothingSteps((int)nstContourSmoothingSteps.Value);
          // The division lengths are truncated to integers in the same way as the other stepper
          // values.
          doc_settings.SetPolylineConvertMinLength((int) nstPolylineConvertMinLength.Value);
          doc_settings.SetPolylineConvertMaxLength((int) nstPolylineConvertMaxLength.Value);

          return true;
        }

        return false; // do not close dialog
      }

      /// <summary>
      /// Nothing to undo: settings change only in OnApply, and any unsaved edits in the controls
      /// are overwritten from the settings at the next activation.
      /// </summary>
      public void OnCancel()
      {
      }
    }
  }


}
