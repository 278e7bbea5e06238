/*
 * Copies a managed string into unmanaged UTF-16 memory and hands the pointer back through the
 * caller's char**; that memory stays valid until Dispose frees it.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr.interop {

	internal class UnicodeStringHandle : context_node_base, IDisposable {
		private IntPtr _ip;

		public unsafe UnicodeStringHandle(char** _to_object, string _from_object) {
			_ip = Marshal.StringToHGlobalUni(_from_object);
			*_to_object = (char*)_ip.ToPointer();
			GC.KeepAlive(this);
		}

		private void FreeHandle() {
			// Zeroing _ip after freeing makes repeated Dispose calls do nothing; a null input
			// string leaves _ip zero, so nothing is freed.
			if (_ip != IntPtr.Zero) {
				Marshal.FreeHGlobal(_ip);
				_ip = IntPtr.Zero;
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing) {
			FreeHandle();
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	};

}
