/*
 * Placeholder tag named <null> whose value is always null.
 */
using MFCS4SimApi.Base;

namespace MFCS4SimApi.Adapter
{
	public class NullTag : Tag
	{
		public NullTag() : base("<null>", null)
		{
		}

		public override object GetValueFrom(API.ProcessData processData)
		{
			return null;
		}
	}
}
