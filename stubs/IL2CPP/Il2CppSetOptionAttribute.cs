// Stand-in for Unity's IL2CPP compiler options attribute: only records the option; .NET ignores it.
using System;

namespace Unity.IL2CPP.CompilerServices {
	public enum Option { NullChecks = 1, ArrayBoundsChecks = 2 }

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
	public class Il2CppSetOptionAttribute : Attribute {
		public Option Option { get; private set; }
		public object Value { get; private set; }
		public Il2CppSetOptionAttribute(Option option, object value) { Option = option; Value = value; }
	}
}
