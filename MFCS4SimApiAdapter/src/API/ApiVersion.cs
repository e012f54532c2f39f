/*
 * Holds the API version segment that Client inserts into every request path.
 */
namespace MFCS4SimApi.Adapter.API
{
  public static class ApiVersion
  {
    public const string Version = "v1";
  }
}
