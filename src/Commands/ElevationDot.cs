using System;
using System.Drawing.Drawing2D;
using TELSAZO.Grade.Extensions;
using TELSAZO.Grade.Language;
using TELSAZO.Licensing;
using TELSAZO.Logging;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using SysDrawing = System.Drawing;

// ReSharper disable AccessToDisposedClosure

namespace TELSAZO.Grade.Commands;

/// <summary>
/// Command for placing a text dot that shows the elevation of a picked point.
/// </summary>
public class ElevationDot : Rhino.Commands.Command
{
    private static ElevationDot _instance;
    /// <summary>
    /// Static, so the chosen target units carry over between runs for the rest of the session.
    /// </summary>
    private static UnitSystem _target_units = UnitSystem.Unset;
    private static double _previous_elevation = 0.0;

    #region --- Style constants & Helpers ---

    private SysDrawing.Font FONT_SMALL;
    private int FONT_SIZE_SMALL;
    private double LINE_WIDTH_PRIMARY;
    private double LINE_WIDTH_SECONDARY;
    private SysDrawing.Color FEEDBACK_MEASURE_LINE_COLOUR;
    private SysDrawing.Color FEEDBACK_REFERENCE_LINE_COLOUR;
    private SysDrawing.Color FEEDBACK_TEXT_COLOUR;
    private SysDrawing.Color FEEDBACK_MASK_COLOUR;
    private float MASK_OFFSET;
    private float MASK_CORNER_RADIUS;

    #endregion

    public ElevationDot()
    {
        // Rhino command constructor
        _instance = this;
    }

    /// <summary>The only instance of this command.</summary>
    public static ElevationDot Instance => _instance;

    /// <returns>The command name as it appears on the Rhino command line.</returns>
    public override string EnglishName => "DLGRElevationDot";

    protected override string CommandContextHelpUrl
    {
        get { return Strings.CommandContextHelpUrl_Elevate; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        // Trigger license manager
        if (!LicenceManagement.EnsureUserHasAcceptedEULA(PlugIn))
        {
            return Result.Failure;
        }

        try
        {
            return CommandLogic(doc, mode);
        }
        catch (Exception ex)
        {
            Logger.ManageErrorWithUserFeedbackOpportunity(ex, doc);
            return Result.Failure;
        }
    }

    protected Result CommandLogic(RhinoDoc doc, RunMode mode)
    {
        // These discards only read the properties, touching the settings before the command runs.
        _ = CalviViaPlugIn.Instance.DocumentSettings;
        _ = CalviViaPlugIn.Instance.Settings;
        // The preview dot is drawn in the feedback colours of the settings.
        FEEDBACK_TEXT_COLOUR = CalviViaPlugIn.Instance.Settings.GetUIFeedbackTextColour();
        FEEDBACK_MASK_COLOUR = CalviViaPlugIn.Instance.Settings.GetUIFeedbackMaskColour();

        if (_target_units == UnitSystem.Unset)
        {
            _target_units = doc.ModelUnitSystem;
        }

        if (mode == RunMode.Scripted)
        {
            // The option prompt repeats until Enter or a point; each option pick updates the units
            // and prompts again.
            while (true)
            {
                var get_units = new Rhino.Input.Custom.GetOption();
                get_units.ClearCommandOptions();
                get_units.SetCommandPrompt(Strings.ElevationTargetUnitSystemPrompt + ":");
                get_units.AcceptNothing(true);
                var unit_system_index = get_units.AddOptionEnumList(Strings.UnitSystem, _target_units);
                Rhino.Input.GetResult res_units = get_units.Get();
                if (res_units == Rhino.Input.GetResult.Cancel)
                {
                    return Result.Cancel;
                }

                if (res_units != Rhino.Input.GetResult.Option)
                {
                    break;
                }

                CommandLineOption opt = get_units.Option();
                if (opt != null)
                {
                    if (opt.Index == unit_system_index)
                    {
                        _target_units = get_units.GetSelectedEnumValue<UnitSystem>();
                    }
                }
            }
        }

        var elevation = 0.0;
        var get_level_dot = new GetPoint();
        get_level_dot.SetCommandPrompt(Strings.EvaluateLevelDotPrompt);
        get_level_dot.SetDefaultNumber(0.0);
        get_level_dot.SetDefaultPoint(Plane.WorldXY.Origin);
        // Overrides the 0.0 set above; the last one set takes effect.
        get_level_dot.SetDefaultNumber(_previous_elevation);
        get_level_dot.DynamicDraw += DynamicDrawDot;

        if (get_level_dot.Get() == Rhino.Input.GetResult.Point)
        {
            // The elevation is the picked point's Z in model units, converted for display only.
            elevation = get_level_dot.Point().Z;

            // Add the dot here
            doc.Objects.AddTextDot(FormatElevationString(elevation, doc.ModelUnitSystem, _target_units),
                get_level_dot.Point());
        }
        else
        {
            return Result.Nothing;
        }

        return Result.Success;
    }

    /// <summary>
    /// Formats an elevation/Z value to a textual representation with "RL " + value,
    /// where the number of decimals depends on the target unit system:
    /// - Meters, Kilometers: 3 decimals
    /// - Millimeters: 0 decimals
    /// - Centimeters: 1 decimal
    /// - Inches, Feet, Yards and all others: 2 decimals
    /// Trailing zeros are trimmed for decimal representations.
    /// </summary>
    /// <param name="elevation">The elevation value to format (in the source unit system).</param>
    /// <param name="source_units">The unit system the <paramref name="elevation"/> is expressed in.</param>
    /// <param name="target_units">The unit system to format the output in.</param>
    /// <returns>A string like "RL 1.234" respecting target unit's decimal place rules.</returns>
    internal static string FormatElevationString(
	    double elevation,
	    UnitSystem source_units,
	    UnitSystem target_units)
    {
	    // Convert from source_units to target_units
	    var scale = RhinoMath.UnitScale(source_units, target_units);
	    // Example: 12.3456 m shown in millimetres gives 12345.6, which rounds to "RL 12346".
	    var converted = elevation * scale;

	    // Determine decimals & rounding strategy based on target_units
	    var decimals = 0;
	    var trimTrailingZeros = true;
	    // Never set true in this method, so rounding always applies.
	    var useTruncation = false;

	    switch (target_units)
	    {
		    case UnitSystem.Millimeters: // Millimeters
			    decimals = 0;
			    // Not needed with no decimals; it also keeps a value like "100" from losing its
			    // zeros.
			    trimTrailingZeros = false;
			    break;
		    case UnitSystem.Centimeters: // Centimeters
			    decimals = 1;
			    break;
		    case UnitSystem.Meters: // Meters
		    case UnitSystem.Kilometers: // Kilometers
			    decimals = 3;
			    break;
		    case UnitSystem.Inches: // Inches
		    case UnitSystem.Feet: // Feet
		    case UnitSystem.Yards: // Yards
			    decimals = 2;
			    break;
		    default:
			    decimals = 2;
			    break;
	    }

	    // Round or truncate to the specified number of decimals
	    double rounded;
	    if (useTruncation)
	    {
		    var factor = Math.Pow(10, decimals);
		    rounded = Math.Truncate(converted * factor) / factor;
	    }
	    else
	    {
		    rounded = Math.Round(converted, decimals, MidpointRounding.AwayFromZero);
	    }

	    // Avoid "-0" cases
	    if (Math.Abs(rounded) < 1e-12)
	    {
		    rounded = 0.0;
	    }

	    // Format with 'F{decimals}' but still culture-invariant
	    var formatted = rounded.ToString(
		    "F" + decimals,
		    System.Globalization.CultureInfo.InvariantCulture);

	    // Trim trailing zeros and a dangling '.' if needed
	    if (trimTrailingZeros && decimals > 0)
	    {
		    // Example: 1.200 becomes "1.2", and 5.000 becomes "5".
		    formatted = formatted.TrimEnd('0').TrimEnd('.');
	    }

	    // Return with "RL " prefix
	    return "RL " + formatted;
    }

    private void DynamicDrawDot(object sender, GetPointDrawEventArgs e)
    {
        // Only the dot is drawn; the screen positions and offsets worked out below are never used.
        RhinoViewport vp = e.Viewport.ParentView.ActiveViewport;
        Point3d mouse = e.CurrentPoint;

        _ = e.Display.DpiScale;

        // --- Set up fonts & line widths ---
        var pxH = FONT_SIZE_SMALL;
        var pxW = FONT_SIZE_SMALL;
        _ = LINE_WIDTH_SECONDARY;

        double OFFSET_Y_px = pxH;
        double OFFSET_X_px = pxW;

        // --- Mouse position in screen coords ---
        Transform worldToScreen = vp.GetTransform(CoordinateSystem.World, CoordinateSystem.Screen);
        var mouseScreen = new Point3d(mouse);
        mouseScreen.Transform(worldToScreen);

        var basePointScreen = new Point3d(mouseScreen);
        basePointScreen.Y -= OFFSET_Y_px;
        basePointScreen.X += OFFSET_X_px;

        var tl = new SysDrawing.PointF((float)mouseScreen.X, (float)mouseScreen.Y);
        var tr = new SysDrawing.PointF(tl.X + (float)OFFSET_X_px, tl.Y - (float)OFFSET_Y_px);


        // Shows the same text the placed dot will get, in the current target units.
        e.Display.DrawDot(mouse,
	        FormatElevationString(mouse.Z, e.RhinoDoc.ModelUnitSystem, _target_units),
	        FEEDBACK_MASK_COLOUR,
	        FEEDBACK_TEXT_COLOUR);
    }
}
