/*
 * Names the input axes as fixed strings. MoveHorizontal and MoveVertical feed ButtonWrap's
 * direction table, and GamepadDetector reads CheckKeyboard and CheckGamepad to decide which device
 * was used last.
 */
namespace WELSANIA.Core
{

    public static class InputAxis
    {
        public static string horizontal { get { return "Horizontal"; } }
        public static string vertical { get { return "Vertical"; } }

        public static string MoveVertical {
            get { return "MoveVertical"; }
        }

        public static string MoveHorizontal
        {
            get { return "MoveHorizontal"; }
        }

        public static string MouseVertical
        {
            get { return "MouseVertical"; }
        }

        public static string MouseHorizontal
        {
            get { return "MouseHorizontal"; }
        }
        /// <summary>
        /// MouseX and MouseY return names containing a space, so, unlike the other entries, they
        /// differ from the property names.
        /// </summary>
        public static string MouseX
        {
            get { return "Mouse X"; }
        }

        public static string MouseY
        {
            get { return "Mouse Y"; }
        }

        public static string CheckKeyboard
        {
            get { return "CheckKeyboard"; }
        }
        
        public static string CheckGamepad
        {
            get { return "CheckGamepad"; }
        }
    }
}
