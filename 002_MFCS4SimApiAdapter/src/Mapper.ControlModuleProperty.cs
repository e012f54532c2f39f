using MFCS4SimApi.Base;

namespace MFCS4SimApi.Adapter
{
  public class ControlModulePropertyTag : Tag
  {
    public API.ControlModuleProperty ControlModuleProperty;
    public API.ControlModule ControlModule;

    public ControlModulePropertyTag(API.ControlModuleProperty controlModuleProperty, API.ControlModule controlModule, ITagIO tagIO)
      : base(ConfigurationIdentifierUtility.EscapeIdentifier(controlModule.Name + "." + controlModuleProperty.Name), tagIO)
    {
      ControlModuleProperty = controlModuleProperty;
      ControlModule = controlModule;
    }

    public override object GetValueFrom(API.ProcessData xData)
    {
      return xData?.Value;
    }
  }
}
