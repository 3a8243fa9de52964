using System.Drawing;

namespace STIM.Properties
{
    /// <summary>The form's art; image1 is missing, so it is a blank placeholder.</summary>
    internal static class Resources
    {
        internal static Bitmap image1 { get { return new Bitmap(1, 1); } }
    }
}
