/*
 * Loads files embedded in the plug-in assembly as text, System.Drawing icons and Eto images. Each
 * file is named by a fixed resource prefix followed by its file name. Every property delegates to
 * one private loader and loads again on each access, with no caching, so a caller that reuses an
 * image must hold the returned object itself. The file extension is part of the resource name, so
 * renaming or converting an embedded file means changing the matching string here.
 */
using System.IO;
using System.Reflection;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;

namespace TELSAZO.Grade.Data
{
    //resource names here assume that the namespace of the plugin project is set to TELSAZO.Grade
    internal static class AssemblyResource
    {
        /// <summary>
        /// Returns the whole eula.rtf resource as one string.
        /// </summary>
        internal static string eula
        {
            get { return LoadAssemblyResourceString("eula.rtf"); }
        }

        internal static System.Drawing.Icon? appicon
        {
            get { return LoadAssemblyResourceIcon("appicon.ico"); }
        }

        /// <summary>
        /// Loads the same icon as appicon and converts it into an Eto icon with the ToEto extension
        /// from Rhino.UI.
        /// </summary>
        internal static Eto.Drawing.Icon? appicon_eto
        {
            get { return LoadAssemblyResourceIcon("appicon.ico").ToEto(); }
        }

        internal static Eto.Drawing.Image icons_64x64_calculate_cut_fill_eto
        {
            get {   return LoadAssemblyResourceEtoImage("icons_64x64_calculate_cut_fill.png"); }
        }

        internal static Eto.Drawing.Image icons_64x64_curve_batter_eto
        {
            get { return LoadAssemblyResourceEtoImage("icons_64x64_curve_batter.pdf"); }
        }

        internal static Eto.Drawing.Image icons_64x64_draw_grade_eto
        {
            get { return LoadAssemblyResourceEtoImage("icons_64x64_draw_grade.pdf"); }
        }

        internal static Eto.Drawing.Image icons_64x64_draw_grade_curve_eto
        {
            get { return LoadAssemblyResourceEtoImage("icons_64x64_draw_grade_curve.pdf"); }
        }

        internal static Eto.Drawing.Image icons_64x64_extend_by_line_eto
        {
            get { return LoadAssemblyResourceEtoImage("icons_64x64_extend_by_line.pdf"); }
        }

        internal static Eto.Drawing.Image icons_64x64_generate_surface_eto
        {
            get { return LoadAssemblyResourceEtoImage("icons_64x64_generate_surface.pdf"); }
        }

        internal static Eto.Drawing.Image icons_64x64_grade_annotation_eto
        {
            get { return LoadAssemblyResourceEtoImage("icons_64x64_grade_annotation.pdf"); }
        }

        internal static Eto.Drawing.Image icons_64x64_grade_update_leaders_eto
        {
            get { return LoadAssemblyResourceEtoImage("icons_64x64_grade_update_leaders.pdf"); }
        }

        internal static Eto.Drawing.Image icons_64x64_elevate_eto
        {
            get { return LoadAssemblyResourceEtoImage("icons_64x64_elevate.pdf"); }
        }

        internal static Eto.Drawing.Image icons_64x64_measure_height_eto
        {
            get { return LoadAssemblyResourceEtoImage("icons_64x64_measure_height.pdf"); }
        }

        internal static Eto.Drawing.Image panel_banner
        {
            get { return LoadAssemblyResourceEtoImage("panel_banner.png"); }
        }

        internal static Eto.Drawing.Image plugin_logo_64x64_eto
        {
            get { return LoadAssemblyResourceEtoImage("plugin_logo_64x64.png"); }
        }

        private static System.Drawing.Image LoadAssemblyResourceImage(string resource_name)
        {
            string full_name = "TELSAZO.Grade.Resources." + resource_name;
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(full_name))
            {
                return System.Drawing.Image.FromStream(stream);
            }
        }

        /// <summary>
        /// Eto reads the named resource from this assembly directly, so no stream is opened here.
        /// </summary>
        private static Eto.Drawing.Image LoadAssemblyResourceEtoImage(string resource_name)
        {
            return Eto.Drawing.Bitmap.FromResource("TELSAZO.Grade.Resources." + resource_name, Assembly.GetExecutingAssembly());
        }

        private static Eto.Drawing.Icon LoadAssemblyResourceImageIcon(string resource_name, Eto.Drawing.Size size)
        {
            return Eto.Drawing.Icon.FromResource("TELSAZO.Grade.Resources." + resource_name, Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Builds a System.Drawing icon from the manifest stream; the using block disposes the
        /// stream after the constructor returns.
        /// </summary>
        private static System.Drawing.Icon LoadAssemblyResourceIcon(string resource_name)
        {
            string full_name = "TELSAZO.Grade.Resources." + resource_name;
            Assembly assembly = Assembly.GetExecutingAssembly();
            using (Stream stream = assembly.GetManifestResourceStream(full_name))
            {
                return new System.Drawing.Icon(stream);
            }
        }

        /// <summary>
        /// Reads the resource to its end with the default encoding detection of StreamReader, and
        /// the using block closes the stream on return.
        /// </summary>
        private static string LoadAssemblyResourceString(string resource_name)
        {
            string full_name = "TELSAZO.Grade.Resources." + resource_name;
            // GetManifestResourceStream returns null when no embedded resource has this exact,
            // case-sensitive name.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(full_name))
            {
                return new StreamReader(stream).ReadToEnd();
            }
        }

    }
}
