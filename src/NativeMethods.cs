using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MsLily
{
    /// <summary>
    /// This class provides some native methods in User32 dll
    /// </summary>
    public static class NativeMethods
    {
        #region extern methods
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr h,int msg,int wParam,int[] lParam);
        #endregion

        #region definations

        private const int EM_SETTABSTOPS = 0XCB;

        #endregion

        #region public methods
        /// <summary>
        /// EM_SETTABSTOPS takes dialog template units, and one character is 4 of them, so a width
        /// of 8 characters is sent as 32.
        /// </summary>
        public static void SetTabWidth(TextBox textbox,int tabWidth)
        {
            //We need to to multiply tabWidth by 4 for actual setting
            SendMessage(textbox.Handle, EM_SETTABSTOPS, 1, new int[] { tabWidth * 4 });
        }
        #endregion
    }
}
