/*
 * Context node that hides the base _Needs_Context with false, declaring it has no side effect.
 */
using System.Runtime.CompilerServices;

namespace msclr {
namespace interop {
	internal class NoContextNode : context_node_base {
		public NoContextNode() {}
		public static new bool _Needs_Context = false;
	};

}
}
