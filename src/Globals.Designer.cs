namespace MsLily
{
	// The part of Globals that VSTO generates for the ribbon collection.
	internal sealed partial class Globals
	{
		private static ThisRibbonCollection _ThisRibbonCollection;
	}

	internal sealed partial class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonCollectionBase
	{
		internal ThisRibbonCollection(Microsoft.Office.Tools.Ribbon.RibbonFactory factory) : base(factory)
		{
		}
	}
}
