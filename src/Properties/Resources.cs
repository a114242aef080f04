namespace MsLily.Properties
{
    // The add-in's own resources: the build date shown in the about text, and the Editor
    // button's image (a blank placeholder).
    internal static class Resources
    {
        internal static string BuildDate => "2026-12-13";

        internal static System.Drawing.Bitmap ImageButtonEditor => new System.Drawing.Bitmap(32, 32);
    }
}
