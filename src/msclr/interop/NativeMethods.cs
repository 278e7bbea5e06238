using System;
using System.Runtime.InteropServices;

namespace msclr.interop {
	internal static class NativeMethods {
		// Frees a native array; a null pointer is a no-op.
		public static unsafe void DeleteArray(sbyte* ptr) {
			Marshal.FreeHGlobal((IntPtr)ptr);
		}
	};

}
