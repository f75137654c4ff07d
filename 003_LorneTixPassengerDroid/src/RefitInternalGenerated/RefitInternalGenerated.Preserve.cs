/* Generated file to avoid the linker */
using System;

namespace LorneTix.Passenger.Droid.RefitInternalGenerated
{
#pragma warning disable 1591

	/// <summary>
	/// The Xamarin linker matches this attribute by name, so marked members survive linking without
	/// visible references.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
	[global::System.AttributeUsageAttribute (global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field | global::System.AttributeTargets.Event | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Delegate)]
	sealed class PreserveAttribute : System.Attribute {
		
		// Fields
		public  bool AllMembers;
		
		/// <summary>
		/// When true, the target is kept only if its containing type is kept.
		/// </summary>
		public  bool Conditional;
	}

#pragma warning restore 1591
}
