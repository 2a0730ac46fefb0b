/*
 * Holds the asset image path for each system cursor role, using the same role names as CursorType.
 */
namespace CydeTra.Models
{
    /// <summary>
    /// All properties are static, but only the instance constructor assigns them. They stay null
    /// until the first instance is created.
    /// </summary>
    public class DefaultHintCursors
    {
        public static string Arrow { get; set; }
        public static string Hand { get; set; }
        public static string IBeam { get; set; }
        public static string Help { get; set; }
        public static string AppStarting { get; set; }
        public static string Wait { get; set; }
        public static string Crosshair { get; set; }
        public static string NWPen { get; set; }
        public static string No { get; set; }
        public static string SizeNS { get; set; }
        public static string SizeWE { get; set; }
        public static string SizeNWSE { get; set; }
        public static string SizeNESW { get; set; }
        public static string SizeAll { get; set; }
        public static string UpArrow { get; set; }

        /// <summary>
        /// Every construction writes the same fixed paths again. Any path changed through a setter
        /// is reset when another instance is created.
        /// </summary>
        public DefaultHintCursors()
        {
            Arrow = "/Assets/DefaultHint/normal-select-icon.png";
            Hand = "/Assets/DefaultHint/link-select-icon.png";
            IBeam = "/Assets/DefaultHint/text-select-icon.png";
            Help = "/Assets/DefaultHint/help-select-icon.png";
            AppStarting = "/Assets/DefaultHint/working-background-icon.png";
            Wait = "/Assets/DefaultHint/busy-icon.png";
            Crosshair = "/Assets/DefaultHint/precision-select-icon.png";
            NWPen = "/Assets/DefaultHint/handwriting-icon.png";
            No = "/Assets/DefaultHint/unavaible-icon.png";
            SizeNS = "/Assets/DefaultHint/vertical-resize-icon.png";
            SizeWE = "/Assets/DefaultHint/horizontal-resize-icon.png";
            SizeNWSE = "/Assets/DefaultHint/diagonal-resize-1-icon.png";
            SizeNESW = "/Assets/DefaultHint/diagonal-resize-2-icon.png";
            SizeAll = "/Assets/DefaultHint/move-icon.png";
            UpArrow = "/Assets/DefaultHint/alternate-select-icon.png";
        }
    }
}
