/*
 * Gives typed, static access to bitmaps stored in the assembly's
 * Pelmemex.VelnoRia.DataModel.Resource1 resources. One ResourceManager is created on first use and
 * reused. Each property looks up its bitmap by a fixed key, passes the Culture set here, and casts
 * the result to Bitmap.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Typed access to the icons of Resource1.resx (16x16 bitmaps used by IconManager).
    /// </summary>
    internal class Resource1
    {
        /// <summary>
        /// Created lazily in ResourceManager and kept for the life of the process; the getter takes
        /// no lock, so concurrent first calls may each build a manager, and the last assignment
        /// stays.
        /// </summary>
        private static ResourceManager resourceMan;
        /// <summary>
        /// Null until Culture is set; with null, ResourceManager looks resources up for the current
        /// thread's CurrentUICulture and falls back to the neutral resources.
        /// </summary>
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    // The base name must match the embedded resource's manifest name; otherwise
                    // lookups throw MissingManifestResourceException when a resource is first
                    // requested.
                    resourceMan = new ResourceManager("Pelmemex.VelnoRia.DataModel.Resource1", typeof(Resource1).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// The field is static, so setting this changes the culture that every later icon lookup in
        /// this class uses, for all callers.
        /// </summary>
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static Bitmap Blank_16x16
        {
            // GetObject returns null when the key is absent, and the cast passes null through, so
            // callers can get null; a resource of another type makes the cast throw
            // InvalidCastException. Every property below follows this pattern and differs only in
            // its key.
            get { return (Bitmap)ResourceManager.GetObject("Blank_16x16", resourceCulture); }
        }

        internal static Bitmap Circle_Blue_16x16
        {
            get { return (Bitmap)ResourceManager.GetObject("Circle_Blue_16x16", resourceCulture); }
        }

        internal static Bitmap Circle_Green_16x16
        {
            get { return (Bitmap)ResourceManager.GetObject("Circle_Green_16x16", resourceCulture); }
        }

        internal static Bitmap Circle_Grey_16x16
        {
            get { return (Bitmap)ResourceManager.GetObject("Circle_Grey_16x16", resourceCulture); }
        }

        internal static Bitmap Circle_Orange_16x16
        {
            get { return (Bitmap)ResourceManager.GetObject("Circle_Orange_16x16", resourceCulture); }
        }

        internal static Bitmap Circle_Purple_16x16
        {
            get { return (Bitmap)ResourceManager.GetObject("Circle_Purple_16x16", resourceCulture); }
        }

        internal static Bitmap Circle_Yellow_16x16
        {
            get { return (Bitmap)ResourceManager.GetObject("Circle_Yellow_16x16", resourceCulture); }
        }

        internal static Bitmap Square_Blue_16x16
        {
            get { return (Bitmap)ResourceManager.GetObject("Square_Blue_16x16", resourceCulture); }
        }

        internal static Bitmap Square_Green_16x16
        {
            get { return (Bitmap)ResourceManager.GetObject("Square_Green_16x16", resourceCulture); }
        }

        internal static Bitmap Square_Grey_16x16
        {
            get { return (Bitmap)ResourceManager.GetObject("Square_Grey_16x16", resourceCulture); }
        }

        internal static Bitmap Square_Yellow_16x16
        {
            get { return (Bitmap)ResourceManager.GetObject("Square_Yellow_16x16", resourceCulture); }
        }

        /// <summary>
        /// Keys must match the names in the resx exactly; ResourceManager compares them
        /// case-sensitively by default, so "Pass" and "pass" are different keys.
        /// </summary>
        internal static Bitmap Pass
        {
            get { return (Bitmap)ResourceManager.GetObject("Pass", resourceCulture); }
        }

        internal static Bitmap Target_Hit2
        {
            get { return (Bitmap)ResourceManager.GetObject("Target_Hit2", resourceCulture); }
        }

        internal static Bitmap Target_NoHit
        {
            get { return (Bitmap)ResourceManager.GetObject("Target_NoHit", resourceCulture); }
        }

        /// <summary>
        /// These keys are lowercase, unlike the ones above, and must stay that way for the lookup
        /// to find them.
        /// </summary>
        internal static Bitmap cluster1
        {
            get { return (Bitmap)ResourceManager.GetObject("cluster1", resourceCulture); }
        }

        internal static Bitmap database4
        {
            get { return (Bitmap)ResourceManager.GetObject("database4", resourceCulture); }
        }

        internal static Bitmap flag_red
        {
            get { return (Bitmap)ResourceManager.GetObject("flag_red", resourceCulture); }
        }

        internal static Bitmap forbidden
        {
            get { return (Bitmap)ResourceManager.GetObject("forbidden", resourceCulture); }
        }

        internal static Bitmap pawn_check
        {
            get { return (Bitmap)ResourceManager.GetObject("pawn_check", resourceCulture); }
        }

        internal static Bitmap pawn_glass_white
        {
            get { return (Bitmap)ResourceManager.GetObject("pawn_glass_white", resourceCulture); }
        }

        internal static Bitmap pawn_glass_white_all
        {
            get { return (Bitmap)ResourceManager.GetObject("pawn_glass_white_all", resourceCulture); }
        }

        internal static Bitmap pawn_glass_white_forbidden
        {
            get { return (Bitmap)ResourceManager.GetObject("pawn_glass_white_forbidden", resourceCulture); }
        }

        /// <summary>
        /// Last of the icons; a new image added to the resx needs a property of the same shape,
        /// with its key spelled as it is in the file.
        /// </summary>
        internal static Bitmap pawn_glass_white_red_flag
        {
            get { return (Bitmap)ResourceManager.GetObject("pawn_glass_white_red_flag", resourceCulture); }
        }
    }
}
