/*
 * Builds a tag for one control module property. The tag's name is the module name and the property
 * name joined with a dot and escaped, and the tag keeps both source objects for mapping values.
 */
using MFCS4SimApi.Base;

namespace MFCS4SimApi.Adapter
{
  public partial class ControlModulePropertyTag : Tag
  {
    public API.ControlModule ControlModule;

    public ControlModulePropertyTag(API.ControlModuleProperty controlModuleProperty, API.ControlModule controlModule, ITagIO tagIO)
      : base(ConfigurationIdentifierUtility.EscapeIdentifier(controlModule.Name + "." + controlModuleProperty.Name), tagIO)
    {
      ControlModuleProperty = controlModuleProperty;
      ControlModule = controlModule;
    }
  }
}
