/*
 * Asks Windows to draw a blur behind a WPF window through the user32 SetWindowCompositionAttribute
 * call. EnableBlur builds an accent policy, copies it into unmanaged memory, and hands the pointer
 * and its size to the call inside an attribute record. The memory is freed afterwards whether or
 * not the call throws.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace BrasaRio.Helpers
{
    /// <summary>
    /// Turns on the blur behind a window (the glass effect) through SetWindowCompositionAttribute.
    /// The window needs a handle already, so callers use it from their Loaded handlers.
    /// </summary>
    public static class WindowBlurHelper
    {
        private const int WCA_ACCENT_POLICY = 19;
        private const int ACCENT_ENABLE_BLURBEHIND = 3;

        /// <summary>
        /// Sequential layout keeps the four ints in declared order, so the native side reads each
        /// at the offset it expects, and Marshal.SizeOf reports 16 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct AccentPolicy
        {
            public int AccentState;
            public int AccentFlags;
            public int GradientColor;
            public int AnimationId;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WindowCompositionAttributeData
        {
            public int Attribute;
            public IntPtr Data;
            public int SizeOfData;
        }

        [DllImport("user32.dll")]
        private static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WindowCompositionAttributeData data);

        public static void EnableBlur(Window window)
        {
            var handle = new WindowInteropHelper(window).Handle;
            var accent = new AccentPolicy { AccentState = ACCENT_ENABLE_BLURBEHIND };
            // The same size goes into SizeOfData, which tells the native call how many bytes Data
            // points to.
            int accentSize = Marshal.SizeOf(accent);
            IntPtr accentPtr = Marshal.AllocHGlobal(accentSize);
            try
            {
                // The block was just allocated and holds no earlier structure, so fDeleteOld is
                // false. The pointer is needed only for the duration of the call, which is why the
                // finally block can free it right after.
                Marshal.StructureToPtr(accent, accentPtr, false);
                var data = new WindowCompositionAttributeData
                {
                    Attribute = WCA_ACCENT_POLICY,
                    Data = accentPtr,
                    SizeOfData = accentSize
                };
                SetWindowCompositionAttribute(handle, ref data);
            }
            finally
            {
                Marshal.FreeHGlobal(accentPtr);
            }
        }
    }
}
