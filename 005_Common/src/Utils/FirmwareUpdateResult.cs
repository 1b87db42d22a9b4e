/*
 * Carries two settable flags, IsRequired and IsMandatory, both given at construction.
 */
namespace Common.Utils
{
    public class FirmwareUpdateResult
    {
		public bool IsRequired { get; set; }
		public bool IsMandatory { get; set; }
		public FirmwareUpdateResult(bool isRequired, bool isMandatory)
		{
			IsRequired = isRequired;
			IsMandatory = isMandatory;
		}
    }
}
