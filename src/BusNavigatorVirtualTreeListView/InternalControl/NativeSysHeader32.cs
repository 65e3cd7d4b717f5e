/*
 * Win32 interop that XOR-paints a checkerboard halftone over a rectangle of a window.
 * DrawHalftoneBrush runs the whole sequence: get a cached device context, build a pattern brush
 * from an 8x8 monochrome bitmap, select it, PatBlt with PATINVERT, restore the previous brush,
 * delete the new one and release the DC. Because PATINVERT XORs the brush into the existing
 * pixels, painting the same rectangle a second time restores what was there.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.InternalControl
{
    // The following code is copied from various places in the framework so that
    // it can be used to draw the halftone cap over a dragged header.
        internal static class NativeSysHeader32
    {
        /// <summary>
        /// Win32 constants: pattern brush style, GetDCEx flags, and the raster operation that XORs
        /// the brush with the destination.
        /// </summary>
        private const int BS_PATTERN = 3;
        private const int DCX_CACHE = 0x2;
        private const int DCX_LOCKWINDOWUPDATE = 0x400;
        private const int PATINVERT = 0x005A0049;

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true, EntryPoint = "GetDCEx")]
        static extern IntPtr IntGetDCEx(HandleRef hWnd, HandleRef hrgnClip, int flags);

        public static IntPtr GetDCEx(HandleRef hWnd, HandleRef hrgnClip, int flags) {
            return IntGetDCEx(hWnd, hrgnClip, flags);
        }

        /// <summary>
        /// Passed to GetDCEx as the clip region, meaning no clip region.
        /// </summary>
        public static HandleRef NullHandleRef = new HandleRef(null, IntPtr.Zero);

        [DllImport("gdi32.dll", CharSet = CharSet.Auto, ExactSpelling = true, SetLastError = true, EntryPoint = "CreateBitmap")]
        static extern IntPtr IntCreateBitmapShort(int nWidth, int nHeight, int nPlanes, int nBitsPerPixel, short[] lpvBits);

        public static IntPtr CreateBitmap(int nWidth, int nHeight, int nPlanes, int nBitsPerPixel, short[] lpvBits) {
            return IntCreateBitmapShort(nWidth, nHeight, nPlanes, nBitsPerPixel, lpvBits);
        }

        [DllImport("gdi32.dll", CharSet = CharSet.Auto, ExactSpelling = true, SetLastError = true, EntryPoint = "CreateBrushIndirect")]
        static extern IntPtr IntCreateBrushIndirect(LOGBRUSH lb);

        public static IntPtr CreateBrushIndirect(LOGBRUSH lb) {
            return IntCreateBrushIndirect(lb);
        }

        [DllImport("gdi32.dll", CharSet = CharSet.Auto, ExactSpelling = true, SetLastError = true, EntryPoint = "DeleteObject")]
        public static extern bool IntDeleteObject(HandleRef hObject);

        public static bool DeleteObject(HandleRef hObject) {
            return IntDeleteObject(hObject);
        }

        [DllImport("gdi32.dll", CharSet = CharSet.Auto, ExactSpelling = true, SetLastError = true, EntryPoint = "SelectObject")]
        public static extern IntPtr SelectObject(HandleRef hDC, HandleRef hObject);

        [DllImport("gdi32.dll", CharSet = CharSet.Auto, ExactSpelling = true, SetLastError = true, EntryPoint = "PatBlt")]
        public static extern bool PatBlt(HandleRef hdc, int left, int top, int width, int height, int rop);

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true, EntryPoint = "ReleaseDC")]
        static extern int IntReleaseDC(HandleRef hWnd, HandleRef hDC);

        public static int ReleaseDC(HandleRef hWnd, HandleRef hDC) {
            return IntReleaseDC(hWnd, hDC);
        }

        [StructLayout(LayoutKind.Sequential)]
        public class LOGBRUSH
        {
            public int    lbStyle;
            public int    lbColor;
            public IntPtr lbHatch;
        }

        // This implementation of halftone-brushing requires a bitmap of the color you want to draw.
        public static IntPtr CreateHalftoneHBRUSH() {
            // create the monochrome pattern which we need to create the dither brush
            short[] grayPattern = new short[8];
            // Even rows get 0x5555 and odd rows 0xAAAA, alternating bits that shift by one per
            // row, which forms a checkerboard. Each short is one word-aligned row of the
            // 1-bit-per-pixel bitmap.
            for (int i = 0; i < 8; i++)
                grayPattern[i] = (short)(0x5555 << (i & 1));

            IntPtr pattern = CreateBitmap(8,8,1,1, grayPattern);
            

            LOGBRUSH lb = new LOGBRUSH();
            lb.lbColor = ColorTranslator.ToWin32(Color.Red);
            lb.lbStyle = BS_PATTERN;
            lb.lbHatch = pattern;

            IntPtr halftoneBrush = CreateBrushIndirect(lb);

            // The caller owns the returned brush and must delete it, as DrawHalftoneBrush does.
            DeleteObject(new HandleRef(null, pattern));
            return halftoneBrush;
        }

        // Draws a brushrectangle halftoned, filling the rectangle completely.
        // NOTE: rect contains the desired location of the rectangle IN PARENT COORDINATES!
        public static void DrawHalftoneBrush(IntPtr hWnd, IntPtr parentHandle, Rectangle rectangle) {
            // This DC must be handed back with ReleaseDC at the end.
            IntPtr hdc   = GetDCEx(new HandleRef(hWnd, hWnd), NullHandleRef, DCX_CACHE | DCX_LOCKWINDOWUPDATE);

            IntPtr hHalftoneBrush = CreateHalftoneHBRUSH();
            // The previous brush is kept so it can be selected back before the halftone brush is
            // deleted.
            IntPtr hOldBrush = SelectObject(new HandleRef(hWnd, hdc), new HandleRef(null, hHalftoneBrush));

            // filling a rectangle with a brush is done with the PatBlast function in GDI land
            PatBlt(new HandleRef(parentHandle, hdc), rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, PATINVERT);

            // The halftone brush is deselected first, because a GDI object should not be deleted
            // while it is still selected into a DC.
            SelectObject(new HandleRef(hWnd, hdc), new HandleRef(null, hOldBrush));
            DeleteObject(new HandleRef(null, hHalftoneBrush));
            ReleaseDC(new HandleRef(hWnd, hWnd), new HandleRef(null, hdc));
        }
    }
}
