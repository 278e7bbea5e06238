/*
 * Collects objects in _clean_up_list and, on Dispose, disposes each entry implementing IDisposable
 * in list order, skipping the rest.
 */
using System;
using System.Collections.Generic;

namespace msclr {
namespace interop {
	internal class marshal_context : IDisposable {
		internal readonly LinkedList<Object> _clean_up_list;

		public marshal_context() {
			_clean_up_list = new LinkedList<Object>();
		}

		private void CleanUp() {
			foreach (var item in _clean_up_list) {
				IDisposable disposable = item as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Dispose(false) disposes no list entries.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				CleanUp();
			}
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

		public class ContextToken {
			public ContextToken() {
			}
		}
	};
}
}
