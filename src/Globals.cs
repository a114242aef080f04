/*
 * Holds shared references to the add-in instance and the application factory, each set only once.
 * The ribbon collection is built lazily from that factory the first time it is read, so Factory
 * must be assigned before Ribbons is read.
 */
namespace MsLily
{
	using Microsoft.Office.Tools.Word;
	using System;
	using System.CodeDom.Compiler;
	using System.Diagnostics;
	using System.Runtime.CompilerServices;
	using Word = Microsoft.Office.Interop.Word;

	[DebuggerNonUserCode, GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
	internal sealed partial class Globals
	{
		private static MsLilyAddIn _MsLilyAddIn;
		private static ApplicationFactory _factory;

		private Globals(){}

		internal static MsLilyAddIn MsLilyAddIn
		{
			get => _MsLilyAddIn;
			set
			{
				// Any second non-null assignment throws, even with the same value; assigning null
				// leaves the slot open.
				if (_MsLilyAddIn != null) throw new NotSupportedException();
				_MsLilyAddIn = value;
			}
		}
		internal static ApplicationFactory Factory
		{
			get => _factory;
			set
			{
				if (_factory != null) throw new NotSupportedException();
				_factory = value;
			}
		}
		internal static ThisRibbonCollection Ribbons
		{
			get
			{
				// Built on the first read and reused afterwards.
				if (_ThisRibbonCollection == null) _ThisRibbonCollection = new ThisRibbonCollection(Factory.GetRibbonFactory());
				return _ThisRibbonCollection;
			}
		}
	}
}
