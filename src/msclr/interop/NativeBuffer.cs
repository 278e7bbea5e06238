/*
 * Owns a native sbyte buffer released through NativeMethods.DeleteArray; Dispose(true) frees it
 * directly, Dispose(false) through Delete, and the public Dispose then suppresses finalization.
 */
using System;
using System.Runtime.ExceptionServices;

namespace msclr.interop {
	internal class NativeBuffer : context_node_base, IDisposable {
		private unsafe sbyte* _ptr;

		private unsafe void Delete() {
			NativeMethods.DeleteArray(_ptr);
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose(bool disposing) {
			if (disposing) {
				NativeMethods.DeleteArray(_ptr);
				GC.KeepAlive(this);
			} else {
				Delete();
			}
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	};

}
