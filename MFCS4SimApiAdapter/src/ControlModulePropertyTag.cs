/*
 * Tags that read a control module property from process data. The general tag returns the sample's
 * Value, while the $BatchID tag returns its BatchName, and both return null when no process data
 * is given.
 */
using MFCS4SimApi.Base;
using MFCS4SimApi.Adapter.API;

namespace MFCS4SimApi.Adapter
{
	public partial class ControlModulePropertyTag : Tag
	{
		public ControlModuleProperty ControlModuleProperty { get; }

		protected ControlModulePropertyTag(string syntheticTagName, ControlModuleProperty controlModuleProperty, ITagIO tagIO) : base(syntheticTagName, tagIO)
		{
			ControlModuleProperty = controlModuleProperty;
		}

		public override object GetValueFrom(ProcessData processData)
		{
			return processData?.Value;
		}
	}

	public class BatchIdentifierTag : ControlModulePropertyTag
	{
		public BatchIdentifierTag(ControlModuleProperty controlModuleProperty, ITagIO tagIO) : base("$BatchID", controlModuleProperty, tagIO)
		{
		}

		public override object GetValueFrom(ProcessData processData)
		{
			return processData?.BatchName;
		}
	}
}
