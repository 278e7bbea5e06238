namespace msclr.interop {
	/// <summary>
	/// Base class for marshalling context nodes. Derived classes hide _Needs_Context with their own
	/// static field.
	/// </summary>
	internal class context_node_base {
		public context_node_base() { }
		// If this context node has some side effect, you MUST set _Needs_Context = true
		// in your derived class.
		public static bool _Needs_Context = true;
	};
}
