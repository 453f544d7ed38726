using System;

namespace DTools
{
	/// <summary>
	/// A developer's note on a class or field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = true)]
	public class NoteAttribute : Attribute
	{
		public readonly string note;

		public NoteAttribute(string note)
		{
			this.note = note;
		}
	}
}
